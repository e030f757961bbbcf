/*
 * Release notes text tied to one app version.
 */
using System;

namespace GuitarFretboard.Models
{
    class WhatsNewInVersion
    {
        public Version Version { get; set; }
        public string Description { get; set; }
    }
}
