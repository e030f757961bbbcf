/*
 * Dictionary of navigation arguments that also carries the navigation mode and offers a typed
 * lookup.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Services.Navigation
{
    public class NavigationParameters : Dictionary<string, object>
    {
        public NavigationMode NavigationMode { get; set; }

        /// <summary>
        /// Returns false both when the key is missing and when the stored value is not a T; a
        /// stored null also gives false, and a boxed int read as long gives false.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            var innerValue = default(object);
            if (base.TryGetValue(key, out innerValue))
            {
                if (innerValue is T)
                {
                    var val = (T)innerValue;
                    value = val;
                    return true;
                }
            }

            value = default(T);

            return false;

        }
    }
}
