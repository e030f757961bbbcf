// Stands in for Android.OS (Mono.Android): Bundle, Build.VERSION (API 34) and Environment (under Device.ExternalStorageDirectory).
namespace Android.OS
{
	public class Bundle
	{
		private readonly Dictionary<string, string> _strings = new();

		public void PutString(string key, string value) => _strings[key] = value;

		public string GetString(string key) => _strings.GetValueOrDefault(key);
	}

	public enum BuildVersionCodes
	{
		Q = 29,
		UpsideDownCake = 34,
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Always 34 here; Android gives the device's API level.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
		}
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
			new(System.IO.Path.Combine(GuitarFretboard.Stubs.Device.ExternalStorageDirectory, type));
	}
}
