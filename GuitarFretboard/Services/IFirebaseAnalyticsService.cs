/*
 * Records a named analytics event; the properties dictionary is optional and defaults to null.
 */
namespace GuitarFretboard.Services;

public interface IFirebaseAnalyticsService
{
    void TrackEvent(string name, Dictionary<string, string> properties = null);
}
