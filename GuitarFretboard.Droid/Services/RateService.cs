using System;
using Android.App;
using Android.Content;
using GuitarFretboard.Services;

namespace GuitarFretboard.Droid.Services
{
    public class RateService : IRateService
    {
        public void RateOnAppStore()
        {
            var applicationPackageName = Application.Context.PackageName;
            // try for GooglePlay Store
            string url = "market://details?id=" + applicationPackageName;
            try
            {
                var rateIntent = GetRateIntent(url);
                // Returns on success; any exception falls through to the browser fallback below.
                Application.Context.StartActivity(rateIntent);
                return;
            }
            catch
            {
                // if it fails (probably device doesn't have the market app), 
                // try for the browser

            }
            // browser link
            url = "https://play.google.com/store/apps/details?id=" + applicationPackageName;
            var browserIntent = GetRateIntent(url);
            // If this also throws, the exception reaches the caller.
            Application.Context.StartActivity(browserIntent);
        }

        private Intent GetRateIntent(string url)
        {
            var rateIntent = new Intent(Intent.ActionView,
                    Android.Net.Uri.Parse(url));
            rateIntent.AddFlags(ActivityFlags.NoHistory);
            rateIntent.AddFlags(ActivityFlags.MultipleTask);
            rateIntent.AddFlags(ActivityFlags.NewDocument);
            rateIntent.SetFlags(ActivityFlags.ClearTop);
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            rateIntent.SetFlags(ActivityFlags.NewTask);
            return rateIntent;
        }
    }
}
