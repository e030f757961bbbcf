// Stands in for Android's SharedPreferences files (shared_prefs/<name>.xml, Android's XML format) and MAUI Preferences over them.
using System.Globalization;
using System.Xml.Linq;
using Android.Content;
using Microsoft.Maui.Storage;

namespace GuitarFretboard.Stubs;

internal class SharedPreferencesFile : ISharedPreferences
{
	private static readonly Dictionary<string, SharedPreferencesFile> _files = new();

	private readonly string _path;
	private readonly Dictionary<string, object> _values = new();
	private DateTime _loadedWriteTime;

	private SharedPreferencesFile(string path)
	{
		_path = path;
	}

	/// <summary>One instance per file, as Android keeps them; reread when the file was replaced on disk.</summary>
	public static SharedPreferencesFile Open(string name)
	{
		var path = Path.Combine(Device.DataDirectory, "shared_prefs", name + ".xml");
		SharedPreferencesFile file;
		lock (_files)
		{
			if (!_files.TryGetValue(path, out file))
				_files[path] = file = new SharedPreferencesFile(path);
		}
		// Rereads the file whenever its write time has changed, where Android rereads an already
		// open preferences file only in multi-process mode.
		file.ReloadIfChanged();
		return file;
	}

	/// <summary>A new device install reads the files afresh.</summary>
	public static void ForgetAll()
	{
		lock (_files)
			_files.Clear();
	}

	public IDictionary<string, object> All
	{
		get { lock (_values) return new Dictionary<string, object>(_values); }
	}

	public ISharedPreferencesEditor Edit() => new Editor(this);

	public object Get(string key)
	{
		lock (_values) return _values.GetValueOrDefault(key);
	}

	/// <summary>A null value removes the key.</summary>
	public void Set(IEnumerable<KeyValuePair<string, object>> values)
	{
		lock (_values)
		{
			foreach (var (key, value) in values)
			{
				if (value is null)
					_values.Remove(key);
				else
					_values[key] = value;
			}
			Save();
		}
	}

	public void Clear()
	{
		lock (_values)
		{
			_values.Clear();
			Save();
		}
	}

	private void ReloadIfChanged()
	{
		lock (_values)
		{
			if (!File.Exists(_path) || File.GetLastWriteTimeUtc(_path) == _loadedWriteTime)
				return;
			_values.Clear();
			foreach (var element in XDocument.Load(_path).Root!.Elements())
			{
				var value = element.Attribute("value");
				_values[(string)element.Attribute("name")] = element.Name.LocalName switch
				{
					"int" => (int)value,
					"long" => (long)value,
					"float" => (float)value,
					"boolean" => (bool)value,
					_ => element.Value,
				};
			}
			_loadedWriteTime = File.GetLastWriteTimeUtc(_path);
		}
	}

	private void Save()
	{
		var map = new XElement("map", _values.Select(x => TypeName(x.Value) is var type && type == "string"
			? new XElement(type, new XAttribute("name", x.Key), x.Value)
			: new XElement(type, new XAttribute("name", x.Key), new XAttribute("value", x.Value))));
		Directory.CreateDirectory(Path.GetDirectoryName(_path));
		new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(_path);
		_loadedWriteTime = File.GetLastWriteTimeUtc(_path);
	}

	private static string TypeName(object value) => value switch
	{
		int => "int",
		long => "long",
		float => "float",
		bool => "boolean",
		_ => "string",
	};

	private class Editor(SharedPreferencesFile file) : ISharedPreferencesEditor
	{
		private readonly List<KeyValuePair<string, object>> _changes = new();

		public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
		public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
		public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
		public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
		public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

		public bool Commit()
		{
			file.Set(_changes);
			_changes.Clear();
			// Always true here, and a failed write throws out of Set instead, where Android's
			// commit returns false when the write fails.
			return true;
		}

		public void Dispose()
		{
		}

		private ISharedPreferencesEditor Put(string key, object value)
		{
			_changes.Add(new(key, value));
			return this;
		}
	}
}

/// <summary>
/// No sharedName means "&lt;package&gt;_preferences", as on Android, so BackupService backs them up. Stored as Android's MAUI stores
/// them: double and DateTimeOffset as strings, DateTime as its binary long.
/// </summary>
internal class StubPreferences : IPreferences
{
	private static SharedPreferencesFile File(string sharedName) => SharedPreferencesFile.Open(sharedName ?? Device.PackageName + "_preferences");

	public bool ContainsKey(string key, string sharedName) => File(sharedName).Get(key) is not null;

	public void Remove(string key, string sharedName) => File(sharedName).Set([new(key, null)]);

	public void Clear(string sharedName) => File(sharedName).Clear();

	/// <summary>
	/// Writes the file before returning, where MAUI's Android Preferences applies the edit in
	/// memory and writes it to disk later.
	/// </summary>
	public void Set<T>(string key, T value, string sharedName) => File(sharedName).Set([new(key, (object)value switch
	{
		double d => d.ToString("R", CultureInfo.InvariantCulture),
		DateTime d => d.ToBinary(),
		DateTimeOffset d => d.ToString("O", CultureInfo.InvariantCulture),
		var other => other,
	})]);

	public T Get<T>(string key, T defaultValue, string sharedName)
	{
		var value = File(sharedName).Get(key);
		if (value is null)
			return defaultValue;
		var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		if (type == typeof(DateTime))
			return (T)(object)DateTime.FromBinary(Convert.ToInt64(value));
		if (type == typeof(DateTimeOffset))
			return (T)(object)DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture);
		return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}
}
