// Stands in for MAUI's Android lifecycle events (AddAndroid, AndroidLifecycle), stored through ILifecycleBuilder.AddEvent as MAUI does.
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;

namespace Microsoft.Maui.LifecycleEvents;

public static class AndroidLifecycle
{
	public delegate void OnCreate(Activity activity, Bundle savedInstanceState);
	public delegate void OnResume(Activity activity);
	public delegate void OnPause(Activity activity);
	public delegate void OnActivityResult(Activity activity, int requestCode, Result resultCode, Intent data);
}

public interface IAndroidLifecycleBuilder : ILifecycleBuilder
{
}

public static class AndroidLifecycleExtensions
{
	public static ILifecycleBuilder AddAndroid(this ILifecycleBuilder builder, Action<IAndroidLifecycleBuilder> configureDelegate)
	{
		configureDelegate?.Invoke(new AndroidLifecycleBuilder(builder));
		return builder;
	}

	private class AndroidLifecycleBuilder(ILifecycleBuilder builder) : IAndroidLifecycleBuilder
	{
		public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate => builder.AddEvent(eventName, action);
	}
}

public static class AndroidLifecycleBuilderExtensions
{
	public static IAndroidLifecycleBuilder OnCreate(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnCreate del) => lifecycle.OnEvent(del);
	public static IAndroidLifecycleBuilder OnResume(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnResume del) => lifecycle.OnEvent(del);
	public static IAndroidLifecycleBuilder OnPause(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnPause del) => lifecycle.OnEvent(del);
	public static IAndroidLifecycleBuilder OnActivityResult(this IAndroidLifecycleBuilder lifecycle, AndroidLifecycle.OnActivityResult del) => lifecycle.OnEvent(del);

	private static IAndroidLifecycleBuilder OnEvent<TDelegate>(this IAndroidLifecycleBuilder builder, TDelegate del, [CallerMemberName] string eventName = null)
		where TDelegate : Delegate
	{
		builder.AddEvent(eventName, del);
		return builder;
	}
}
