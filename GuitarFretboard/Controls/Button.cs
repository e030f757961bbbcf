namespace GuitarFretboard.Controls;

/// <summary>
/// The app's button. MAUI's Button already has what the XAML sets (Text, Command,
/// CommandParameter, Padding, BorderColor, FontSize).
/// </summary>
public class Button : Microsoft.Maui.Controls.Button
{
}
