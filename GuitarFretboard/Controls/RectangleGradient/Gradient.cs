/*
 * Describes a gradient by start and end points plus color stops, each placed at an offset.
 */
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Controls.RectangleGradient
{
    public class Gradient
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }    
        /// <summary>
        /// Starts empty, so stops can be added without creating the list first.
        /// </summary>
        public List<GradientStop> Stops { get; set; } = new List<GradientStop>();
    }

    public class GradientStop
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }
}
