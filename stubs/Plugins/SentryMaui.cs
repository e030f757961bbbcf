// Stands in for Sentry.Maui: UseSentry hands the options to the served Sentry SDK, which starts only when a Dsn is set.
using Sentry.Maui;

namespace Sentry.Maui
{
	public class SentryMauiOptions : SentryOptions
	{
	}
}

namespace Microsoft.Maui.Hosting
{
	public static class SentryMauiAppBuilderExtensions
	{
		public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<SentryMauiOptions> configureOptions)
		{
			var options = new SentryMauiOptions();
			configureOptions(options);
			if (!string.IsNullOrEmpty(options.Dsn))
				SentrySdk.Init(options);
			return builder;
		}
	}
}
