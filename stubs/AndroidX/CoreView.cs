// Stands in for AndroidX.Core.View (Xamarin.AndroidX.Core): the window-inset calls MauiProgram makes; nothing to hide headless.
namespace AndroidX.Core.View;

public static class WindowCompat
{
	public static void SetDecorFitsSystemWindows(Android.Views.Window window, bool decorFitsSystemWindows)
	{
	}

	public static WindowInsetsControllerCompat GetInsetsController(Android.Views.Window window, Android.Views.View view) => new();
}

public class WindowInsetsCompat
{
	public static class Type
	{
		public static int SystemBars() => 0x207;
	}
}

public class WindowInsetsControllerCompat
{
	public const int BehaviorShowTransientBarsBySwipe = 2;

	public int SystemBarsBehavior { get; set; }

	public void Hide(int types)
	{
	}
}
