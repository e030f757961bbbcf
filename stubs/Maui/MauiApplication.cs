// Stands in for Microsoft.Maui.MauiApplication (android assembly): builds the MauiApp and gives the app a handler with a MauiContext.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
	protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
	{
	}

	protected abstract MauiApp CreateMauiApp();

	public IServiceProvider Services { get; protected set; }

	public IApplication Application { get; protected set; }

	public override void OnCreate()
	{
		var mauiApp = CreateMauiApp();
		Services = mauiApp.Services;
		IPlatformApplication.Current = this;
		Application = Services.GetRequiredService<IApplication>();

		var handler = new StandInApplicationHandler();
		handler.SetMauiContext(new MauiContext(Services));
		Application.Handler = handler;

		base.OnCreate();
	}

	// MAUI's ApplicationHandler has no platform element off a device; this one holds a plain object.
	private class StandInApplicationHandler() : ElementHandler<IApplication, object>(new PropertyMapper<IApplication, StandInApplicationHandler>())
	{
		protected override object CreatePlatformElement() => new();
	}
}
