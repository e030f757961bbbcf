namespace GuitarFretboard.Controls;

/// <summary>
/// An Entry drawn without the platform underline and padding; see Handlers.BorderlessEntryHandler.
/// </summary>
public class BorderlessEntry : Entry
{
}
