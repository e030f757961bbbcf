// Stands in for Android.Content.PM (Mono.Android): the manifest enums MainActivity names.
namespace Android.Content.PM;

[Flags]
public enum ConfigChanges
{
	Orientation = 0x80,
	ScreenLayout = 0x100,
	UiMode = 0x200,
	ScreenSize = 0x400,
	SmallestScreenSize = 0x800,
	Density = 0x1000,
}

public enum ScreenOrientation
{
	SensorLandscape = 6,
}

public enum LaunchMode
{
	SingleTask = 2,
}
