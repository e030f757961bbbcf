/*
 * Gives the screen's safe-area insets for each of the four edges.
 */
namespace GuitarFretboard.Services;

public interface ISafeAreaService
{
    double Top { get; }
    double Bottom { get; }
    double Left { get; }
    double Right { get; }
}
