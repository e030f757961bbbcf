/*
 * Sends named analytics events to Firebase Analytics, turning an optional string dictionary into a
 * Bundle of string parameters.
 */
using Firebase.Analytics;
using Microsoft.Maui.ApplicationModel;
using AndroidX.Core.Content;
using Android.OS;
using GuitarFretboard.Services;


namespace GuitarFretboard.Platforms.Android.Services;

public class FirebaseAnalyticsService : IFirebaseAnalyticsService
{
    private FirebaseAnalytics _firebaseAnalytics;

    public FirebaseAnalyticsService()
    {
        // The analytics instance is fetched once with the application context and reused for every
        // event.
        _firebaseAnalytics = FirebaseAnalytics.GetInstance(Platform.AppContext);
    }

    public void TrackEvent(string name, Dictionary<string, string> properties = null)
    {
        // Without properties the event is logged with no parameter bundle.
        if (properties == null)
        {
            _firebaseAnalytics.LogEvent(name, null);
            return;
        }

        var bundle = new Bundle();
        foreach (var pair in properties)
        {
            bundle.PutString(pair.Key, pair.Value);
        }
        _firebaseAnalytics.LogEvent(name, bundle);
    }
}
