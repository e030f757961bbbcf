/*
 * Declares error, named-event and breadcrumb reporting; properties, data and type are optional and
 * default to null.
 */
namespace GuitarFretboard.Services;

public interface ITelemetryService
{
    void TrackError(Exception exception);

    void TrackEvent(string name, Dictionary<string, string> properties = null);

    void AddBreadcrumb(string message, IDictionary<string, string> data = null, string type = null);
}
