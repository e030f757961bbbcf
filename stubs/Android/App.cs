// Stands in for Android.App (Mono.Android): Application, Activity, the manifest attributes and Result.
using Android.Content;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1,
	}

	public class Application : Context
	{
		private static Context _context;

		public Application()
		{
			_context = this;
		}

		/// <summary>The application context: the running Application, or a plain one before any is created.</summary>
		public static Context Context => _context ??= new Context();

		public virtual void OnCreate()
		{
		}
	}

	public class Activity : Context
	{
		/// <summary>Every StartActivityForResult call, in order (the stand-in's record; Android shows the picker).</summary>
		public static List<(Intent Intent, int RequestCode)> StartedForResult { get; } = new();

		public Activity()
		{
			Window = new Android.Views.Window(this);
		}

		public Android.Views.Window Window { get; }

		public Android.Media.Stream VolumeControlStream { get; set; }

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			lock (StartedForResult)
				StartedForResult.Add((intent, requestCode));
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		// The OS's part: a host calls these where Android would.
		public void PerformCreate(Bundle savedInstanceState = null) => OnCreate(savedInstanceState);
		public void PerformResume() => OnResume();
		public void PerformPause() => OnPause();
		public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
	}
}
