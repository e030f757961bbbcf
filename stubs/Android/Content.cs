// Stands in for Android.Content (Mono.Android): Context, Intent, ContentResolver over local files, SharedPreferences.
using Android.Content.Res;

namespace Android.Content
{
	public class Context
	{
		/// <summary>Every StartActivity call, in order (the stand-in's record).</summary>
		public static List<Intent> StartedActivities { get; } = new();

		/// <summary>Every SendBroadcast call, in order (the stand-in's record).</summary>
		public static List<Intent> SentBroadcasts { get; } = new();

		public string PackageName => GuitarFretboard.Stubs.Device.PackageName;

		public AssetManager Assets { get; } = new();

		public ContentResolver ContentResolver { get; } = new();

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => GuitarFretboard.Stubs.SharedPreferencesFile.Open(name);

		/// <summary>
		/// Only records; Android also launches the activity and throws for a non-activity context
		/// without NewTask.
		/// </summary>
		public virtual void StartActivity(Intent intent)
		{
			lock (StartedActivities)
				StartedActivities.Add(intent);
		}

		public virtual void SendBroadcast(Intent intent)
		{
			lock (SentBroadcasts)
				SentBroadcasts.Add(intent);
		}
	}

	public enum FileCreationMode
	{
		Private = 0,
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x4000000,
		MultipleTask = 0x8000000,
		NewTask = 0x10000000,
		NoHistory = 0x40000000,
		NewDocument = 0x80000,
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		private readonly Dictionary<string, string> _extras = new();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ICollection<string> Categories { get; } = new List<string>();
		public ActivityFlags Flags { get; private set; }

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent AddCategory(string category)
		{
			Categories.Add(category);
			return this;
		}

		public Intent PutExtra(string name, string value)
		{
			_extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name) => _extras.GetValueOrDefault(name);

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}
	}

	public class ContentValues
	{
		private readonly Dictionary<string, string> _values = new();

		public void Put(string key, string value) => _values[key] = value;

		public string GetAsString(string key) => _values.GetValueOrDefault(key);
	}

	/// <summary>Uris are file Uris of local files; a MediaStore insert makes a file in the public Pictures folder.</summary>
	public class ContentResolver
	{
		/// <summary>
		/// Ignores url and every value but the display name, and returns a file Uri; Android adds a
		/// MediaStore row and returns a content Uri.
		/// </summary>
		public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
		{
			var directory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).ToString();
			Directory.CreateDirectory(directory);
			var name = values.GetAsString(Android.Provider.MediaStore.IMediaColumns.DisplayName);
			return Android.Net.Uri.FromFile(new Java.IO.File(Path.Combine(directory, name)));
		}

		public Stream OpenOutputStream(Android.Net.Uri uri)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(uri.Path));
			return File.Create(uri.Path);
		}

		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);
	}

	public interface ISharedPreferences
	{
		IDictionary<string, object> All { get; }
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}
}
