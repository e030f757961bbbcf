// Stands in for Plugin.MauiMTAdmob: an ad plugin that loads and shows nothing.
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using Plugin.MauiMTAdmob.Extra;

namespace Plugin.MauiMTAdmob
{
	public static class CrossMauiMTAdmob
	{
		public static MauiMTAdmobImplementation Current { get; } = new();
	}

	public class MauiMTAdmobImplementation
	{
		public event EventHandler OnInterstitialLoaded;

		public void Init(MauiAppCompatActivity activity, string appId, string testDeviceId, string privacyPolicyUrl, string consentPublisherId,
			bool tagForChildDirectedTreatment, bool tagForUnderAgeOfConsent, string maxAdContentRating, bool useRestrictedDataProcessing,
			DebugGeography debugGeography, bool useConsentForm)
		{
		}

		/// <summary>
		/// Loads nothing, so OnInterstitialLoaded is never raised, unlike the plugin once an ad
		/// arrives.
		/// </summary>
		public void LoadInterstitial(string adUnitId)
		{
		}

		public void ShowInterstitial()
		{
		}
	}

	public static class MauiMTAdmobExtensions
	{
		public static MauiAppBuilder UseMauiMTAdmob(this MauiAppBuilder builder) => builder;
	}
}

namespace Plugin.MauiMTAdmob.Extra
{
	public enum DebugGeography
	{
		Disabled,
	}
}

namespace MauiMTAdmob.Common
{
	public static class EnumCommon
	{
	}
}
