using Microsoft.Maui.Handlers;

namespace GuitarFretboard.Handlers;

/// <summary>
/// Handler registered for Controls.BorderlessEntry. On Android it removes the native underline
/// background and padding (as the old head's BorderlessEntryRenderer did); plain net10.0 has no
/// native view to change, so it behaves as MAUI's EntryHandler.
/// </summary>
public class BorderlessEntryHandler : EntryHandler
{
}
