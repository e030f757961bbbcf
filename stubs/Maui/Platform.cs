// Stands in for MAUI's Android-only Platform.AppContext/CurrentActivity (C# 14 static extensions) and ContextExtensions.FromPixels.
using Android.App;
using Android.Content;
using Microsoft.Maui.Devices;

namespace Microsoft.Maui.ApplicationModel
{
	public static class AndroidPlatform
	{
		internal static Activity Current;

		extension(Platform)
		{
			public static Context AppContext => global::Android.App.Application.Context;

			public static Activity CurrentActivity => Current;
		}
	}
}

namespace Microsoft.Maui.Platform
{
	public static class ContextExtensions
	{
		public static double FromPixels(this Context self, double pixels) => pixels / DeviceDisplay.Current.MainDisplayInfo.Density;
	}
}
