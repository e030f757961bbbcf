/*
 * Opens the app's store listing for rating by trying the market: scheme first and, if starting
 * that activity throws, the store's web page for the same package id.
 */
using Android.Content;
using GuitarFretboard.Services;
using Uri = Android.Net.Uri;

namespace GuitarFretboard.Platforms.Android.Services;

public class RateService : IRateService
{
    public void RateOnAppStore()
    {
        var appPackageName = global::Android.App.Application.Context.PackageName;
        var appLink = "market://details?id=" + appPackageName;
        try
        {
            var intent = GetRateIntent(appLink);
            // This is started from the application context, which relies on the NewTask flag that
            // GetRateIntent sets last.
            global::Android.App.Application.Context.StartActivity(intent);
        }
        catch
        {
            appLink = "https://play.google.com/store/apps/details?id=" + appPackageName;
            var intent = GetRateIntent(appLink);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }

    Intent GetRateIntent(string url)
    {
        var intent = new Intent(Intent.ActionView, Uri.Parse(url));
        intent.AddFlags(ActivityFlags.NoHistory);
        intent.AddFlags(ActivityFlags.MultipleTask);
        intent.AddFlags(ActivityFlags.NewDocument);
        intent.SetFlags(ActivityFlags.ClearTop);
        intent.SetFlags(ActivityFlags.NewTask);
        return intent;
    }
}
