using System.Collections.Generic;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.ViewModels
{
    internal partial class FretboardPageViewModel
    {
        /// <summary>
        /// The chord colours that override one interval's marker colour.
        /// </summary>
        internal class IntervalColors
        {
            public IntervalOffset Interval { get; set; }
            public List<Color> Colors { get; set; }
        }
    }
}
