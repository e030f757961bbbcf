// Stands in for Firebase (Xamarin.Firebase.Common / .Analytics): InitializeApp, and an analytics that records each event.
using Android.Content;
using Android.OS;

namespace Firebase
{
	public class FirebaseApp
	{
		public static FirebaseApp InitializeApp(Context context) => new();
	}
}

namespace Firebase.Analytics
{
	public class FirebaseAnalytics
	{
		private static readonly FirebaseAnalytics _instance = new();

		/// <summary>Every logged event, in order (the stand-in's record).</summary>
		public static List<(string Name, Bundle Parameters)> LoggedEvents { get; } = new();

		public static FirebaseAnalytics GetInstance(Context context) => _instance;

		public void LogEvent(string name, Bundle parameters)
		{
			lock (LoggedEvents)
				LoggedEvents.Add((name, parameters));
		}
	}
}
