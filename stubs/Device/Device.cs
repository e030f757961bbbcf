// Stands in for the phone under MAUI Essentials: Install puts headless stand-ins behind Essentials and the dispatcher, and records what the app asked for.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace GuitarFretboard.Stubs;

public static class Device
{
	public const string PackageName = "com.companyname.guitarfretboard";

	/// <summary>The app's private folder: files/ (FileSystem.AppDataDirectory), cache/, shared_prefs/.</summary>
	public static string DataDirectory { get; private set; }

	/// <summary>Android's assets (the app's Resources/Raw).</summary>
	public static string AssetsDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources", "Raw");

	/// <summary>Android's shared storage (Pictures/ ...); Install sets it to DataDirectory/external.</summary>
	public static string ExternalStorageDirectory { get; set; }

	public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;

	/// <summary>Every composed email, every opened browser uri, every haptic feedback, in order.</summary>
	public static List<EmailMessage> Emails { get; } = new();
	public static List<Uri> OpenedUris { get; } = new();
	public static List<HapticFeedbackType> HapticFeedbacks { get; } = new();

	public static void Install(string dataDirectory, string appVersion, string appBuild = "1")
	{
		DataDirectory = Path.GetFullPath(dataDirectory);
		ExternalStorageDirectory = Path.Combine(DataDirectory, "external");
		Directory.CreateDirectory(Path.Combine(DataDirectory, "files"));
		Directory.CreateDirectory(Path.Combine(DataDirectory, "cache"));

		SharedPreferencesFile.ForgetAll();
		var preferences = new StubPreferences();
		var appInfo = new StubAppInfo(appVersion, appBuild);
		var versionTrackingType = typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation");

		SetHook(typeof(Preferences), "SetDefault", preferences);
		SetHook(typeof(FileSystem), "SetCurrent", new StubFileSystem());
		SetHook(typeof(AppInfo), "SetCurrent", appInfo);
		SetHook(typeof(VersionTracking), "SetDefault", Activator.CreateInstance(versionTrackingType, preferences, appInfo));
		SetHook(typeof(DeviceInfo), "SetCurrent", new StubDeviceInfo());
		SetHook(typeof(DeviceDisplay), "SetCurrent", new StubDeviceDisplay());
		SetHook(typeof(Connectivity), "SetCurrent", new StubConnectivity());
		SetHook(typeof(Email), "SetDefault", new StubEmail());
		SetHook(typeof(Browser), "SetDefault", new StubBrowser());
		SetHook(typeof(HapticFeedback), "SetDefault", new StubHapticFeedback());
		DispatcherProvider.SetCurrent(new StubDispatcherProvider());
	}

	private static void SetHook(Type type, string method, object implementation) =>
		type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, [implementation]);
}
