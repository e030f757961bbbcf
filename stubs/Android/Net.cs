// Stands in for Android.Net.Uri and Java.IO.File (Mono.Android): plain paths and file Uris.
namespace Android.Net
{
	public class Uri
	{
		private readonly string _uriString;

		private Uri(string uriString)
		{
			_uriString = uriString;
		}

		public static Uri Parse(string uriString) => new(uriString);

		public static Uri FromFile(Java.IO.File file) => new(new System.Uri(file.AbsolutePath).AbsoluteUri);

		/// <summary>For a file Uri, the local file path.</summary>
		public string Path => new System.Uri(_uriString).LocalPath;

		public override string ToString() => _uriString;
	}
}

namespace Java.IO
{
	public class File
	{
		public File(string pathname)
		{
			AbsolutePath = System.IO.Path.GetFullPath(pathname);
		}

		public string AbsolutePath { get; }

		public override string ToString() => AbsolutePath;
	}
}
