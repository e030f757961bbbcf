/*
 * A routing effect, resolved by the name "GuitarFretboard.TapEffect", through which platform code
 * reports tap coordinates to Tapped subscribers via NotifyTapped.
 */
using System;

using Xamarin.Forms;

namespace GuitarFretboard.Effects
{
    public class TapEffect: RoutingEffect
    {
        public event Action<double, double> Tapped;

        public TapEffect() : base("GuitarFretboard.TapEffect")
        {
            
        }

        public void NotifyTapped(double x, double y)
        {
            Tapped?.Invoke(x, y);
        }
    }
}
