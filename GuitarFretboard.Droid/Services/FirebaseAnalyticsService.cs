/*
 * Logs named events to Firebase Analytics, turning optional string properties into a Bundle of
 * event parameters. The Firebase instance is obtained once in the constructor and reused for every
 * event.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Firebase.Analytics;
using GuitarFretboard.Services;

namespace GuitarFretboard.Droid.Services
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        private FirebaseAnalytics _firebaseAnalytics;

        public FirebaseAnalyticsService()
        {
            _firebaseAnalytics = FirebaseAnalytics.GetInstance(Application.Context);
        }

        public void TrackEvent(string name, Dictionary<string, string> properties = null)
        {
            // Without properties, the event is logged with no parameters bundle.
            if (properties is null)
            {
                _firebaseAnalytics.LogEvent(name, null);
            }
            else
            {
                var bundle = new Bundle();
                foreach (var property in properties)
                {
                    bundle.PutString(property.Key, property.Value);
                }
                _firebaseAnalytics.LogEvent(name, bundle);
            }
        }
    }
}
