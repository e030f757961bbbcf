/*
 * Android launcher activity for the MAUI app, locked to sensor-driven landscape, run as a single
 * task, and handling screen, orientation, theme and density changes itself.
 */
using Android.App;
using Android.Content.PM;
using Microsoft.Maui;

namespace GuitarFretboard
{
	[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density,
		ScreenOrientation = ScreenOrientation.SensorLandscape,
		LaunchMode = LaunchMode.SingleTask)]
	public class MainActivity : MauiAppCompatActivity
	{
	}
}
