/*
 * Declares a lookup of what's-new entries since a given Version.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal interface IWhatsNewService
    {
        IEnumerable<WhatsNewInVersion> GetWhatsNewSinceVersion(Version version);
    }
}
