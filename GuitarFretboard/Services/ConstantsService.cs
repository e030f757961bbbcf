namespace GuitarFretboard.Services;

/// <summary>
/// Navigation parameter keys and navigation names shared between pages and popups.
/// </summary>
static class ConstantsService
{
    public const string ParamFocusSelectionId = "focusSelectionId";
    public const string ParamKey = "key";
    public const string ParamNumberOfstrings = "numberOfstrings";
    public const string ParamFocusSelection = "focusSelection";
    public const string ParamColor = "color";
    public const string ParamReturnBackData = "returnBackData";
    public const string ParamRefreshFretboard = "refreshFretboard";
    public const string NavigationPopupColorPicker = "ColorPickerPopup";
}
