/*
 * Sends error reports and breadcrumbs to Sentry and named events to the injected analytics
 * service, so callers depend on one telemetry interface. Breadcrumbs are always filed under the
 * category "Custom", with the caller's type and data passed through.
 */
using Firebase.Analytics;
using Sentry;

namespace GuitarFretboard.Services
{
    internal class TelemetryService : ITelemetryService
    {
        private IFirebaseAnalyticsService _firebaseAnalyticsService;
        public TelemetryService(IFirebaseAnalyticsService firebaseAnalyticsService)
        {
            _firebaseAnalyticsService = firebaseAnalyticsService;
        }

        public void TrackError(Exception exception)
        {
            SentrySdk.CaptureException(exception);
        }

        public void TrackEvent(string name, Dictionary<string, string> properties = null)
        {
            _firebaseAnalyticsService.TrackEvent(name, properties);
        }

        public void AddBreadcrumb(string message, IDictionary<string, string> data = null, string type = null)
        {
            SentrySdk.AddBreadcrumb(message, "Custom", type, data);
        }
    }
}
