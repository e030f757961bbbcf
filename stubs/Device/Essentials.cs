// Stands in for MAUI Essentials' device implementations (file system, app/device info, display, connectivity, email, browser, haptics).
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace GuitarFretboard.Stubs;

internal class StubFileSystem : IFileSystem
{
	public string CacheDirectory => Path.Combine(Device.DataDirectory, "cache");
	public string AppDataDirectory => Path.Combine(Device.DataDirectory, "files");

	public Task<Stream> OpenAppPackageFileAsync(string filename) =>
		Task.FromResult<Stream>(File.OpenRead(Path.Combine(Device.AssetsDirectory, filename)));

	public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(Device.AssetsDirectory, filename)));
}

internal class StubAppInfo(string version, string build) : IAppInfo
{
	public string PackageName => Device.PackageName;
	public string Name => "Guitar Fretboard";
	public string VersionString => version;
	public Version Version => Version.Parse(version);
	public string BuildString => build;
	/// <summary>
	/// Always light here, where MAUI reports the system's current theme.
	/// </summary>
	public AppTheme RequestedTheme => AppTheme.Light;
	public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
	public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

	/// <summary>
	/// Does nothing here, where MAUI opens the app's page in the system settings.
	/// </summary>
	public void ShowSettingsUI()
	{
	}
}

internal class StubDeviceInfo : IDeviceInfo
{
	public string Model => "Headless";
	public string Manufacturer => "GuitarFretboard.Stubs";
	public string Name => "Headless";
	public string VersionString => "14";
	public Version Version => new(14, 0);
	public DevicePlatform Platform => DevicePlatform.Android;
	public DeviceIdiom Idiom => DeviceIdiom.Phone;
	public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>A landscape phone screen: 2160 x 1080 pixels at density 2.</summary>
internal class StubDeviceDisplay : IDeviceDisplay
{
	public bool KeepScreenOn { get; set; }
	public DisplayInfo MainDisplayInfo { get; } = new(2160, 1080, 2, DisplayOrientation.Landscape, DisplayRotation.Rotation90);
	public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
}

internal class StubConnectivity : IConnectivity
{
	public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
	public NetworkAccess NetworkAccess => Device.NetworkAccess;
	public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

internal class StubEmail : IEmail
{
	public bool IsComposeSupported => true;

	public Task ComposeAsync(EmailMessage message)
	{
		// Only records the message for later checks, where MAUI opens the device's mail composer.
		lock (Device.Emails)
			Device.Emails.Add(message);
		return Task.CompletedTask;
	}
}

internal class StubBrowser : IBrowser
{
	public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
	{
		// Only records the address and reports success, where MAUI launches a browser.
		lock (Device.OpenedUris)
			Device.OpenedUris.Add(uri);
		return Task.FromResult(true);
	}
}

internal class StubHapticFeedback : IHapticFeedback
{
	public bool IsSupported => true;

	public void Perform(HapticFeedbackType type)
	{
		lock (Device.HapticFeedbacks)
			Device.HapticFeedbacks.Add(type);
	}
}
