// Stands in for Android.Content.Res (Mono.Android): assets are files under GuitarFretboard.Stubs.Device.AssetsDirectory.
namespace Android.Content.Res;

public class AssetManager
{
	/// <summary>Opens an asset file; a missing one throws FileNotFoundException as Android throws.</summary>
	public AssetFileDescriptor OpenFd(string fileName)
	{
		var path = Path.Combine(GuitarFretboard.Stubs.Device.AssetsDirectory, fileName);
		return new AssetFileDescriptor(path, File.OpenRead(path));
	}
}

public class AssetFileDescriptor : IDisposable
{
	private readonly FileStream _stream;

	internal AssetFileDescriptor(string filePath, FileStream stream)
	{
		FilePath = filePath;
		_stream = stream;
	}

	/// <summary>The asset's local file (stand-in only).</summary>
	public string FilePath { get; }

	public void Close() => _stream.Dispose();

	public void Dispose() => _stream.Dispose();
}
