// Stands in for Microsoft.Maui.MauiAppCompatActivity (android assembly): runs the AddAndroid lifecycle events and creates the window,
// whose handler has the activity as its platform element.
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Activity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui;

public class MauiAppCompatActivity : Activity
{
	public OnBackPressedDispatcher OnBackPressedDispatcher { get; } = new();

	/// <summary>The window the app created in OnCreate (stand-in only).</summary>
	public IWindow MauiWindow { get; private set; }

	protected override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		AndroidPlatform.Current = this;
		InvokeLifecycleEvents<AndroidLifecycle.OnCreate>(del => del(this, savedInstanceState));
		var mauiContext = new MauiContext(IPlatformApplication.Current.Services);
		MauiWindow = IPlatformApplication.Current.Application.CreateWindow(new ActivationState(mauiContext));
		MauiWindow.Handler = new StandInWindowHandler(this, mauiContext);
	}

	protected override void OnResume()
	{
		base.OnResume();
		AndroidPlatform.Current = this;
		InvokeLifecycleEvents<AndroidLifecycle.OnResume>(del => del(this));
	}

	protected override void OnPause()
	{
		base.OnPause();
		InvokeLifecycleEvents<AndroidLifecycle.OnPause>(del => del(this));
	}

	protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
	{
		base.OnActivityResult(requestCode, resultCode, data);
		InvokeLifecycleEvents<AndroidLifecycle.OnActivityResult>(del => del(this, requestCode, resultCode, data));
	}

	private static void InvokeLifecycleEvents<TDelegate>(Action<TDelegate> action) where TDelegate : Delegate
	{
		var lifecycleEvents = IPlatformApplication.Current.Services.GetRequiredService<ILifecycleEventService>();
		foreach (var del in lifecycleEvents.GetEventDelegates<TDelegate>(typeof(TDelegate).Name))
			action(del);
	}
}
