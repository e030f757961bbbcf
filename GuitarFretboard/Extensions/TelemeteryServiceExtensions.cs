/*
 * Convenience wrappers over ITelemetryService.TrackEvent that package one or two properties into a
 * dictionary. TrackScreen, TrackProperty and TrackAction chain through the three-argument
 * overload, so TrackAction("Save") sends event "Action" with property Value set to "Save".
 */
using GuitarFretboard.Services;

namespace GuitarFretboard.Extensions
{
    internal static class TelemeteryServiceExtensions
    {
        public static void TrackEvent(this ITelemetryService telemetryService, string name, string propertyName, string propertyValue)
		{
            var dict = new Dictionary<string, string>() { { propertyName, propertyValue } };
            telemetryService.TrackEvent(name, dict);
        }

        public static void TrackScreen(this ITelemetryService telemetryService, string name)
        {
            telemetryService.TrackEvent("Screen", "Name", name);
        }

        /// <summary>
        /// Unlike TrackScreen, the event name here is the screen name itself, with the screen
        /// repeated as a property next to where it was opened from.
        /// </summary>
        public static void TrackScreenOpenedFrom(this ITelemetryService telemetryService, string name, string openedFrom)
        {
            var dict = new Dictionary<string, string>() { { "Screen", name }, { "OpenedFromScreen", openedFrom } };
            telemetryService.TrackEvent(name, dict);
        }

        public static void TrackProperty(this ITelemetryService telemetryService, string name, string value)
        {
            telemetryService.TrackEvent(name, "Value", value);
        }

        public static void TrackAction(this ITelemetryService telemetryService, string name)
        {
            telemetryService.TrackProperty("Action", name);
        }
    }
}
