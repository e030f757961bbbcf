namespace GuitarFretboard.Controls;

/// <summary>
/// The app's check box. MAUI's CheckBox already has what the XAML sets (IsChecked, Command,
/// CommandParameter).
/// </summary>
public class CheckBox : Microsoft.Maui.Controls.CheckBox
{
}
