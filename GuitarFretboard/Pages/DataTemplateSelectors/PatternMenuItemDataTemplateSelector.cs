using GuitarFretboard.Models;

namespace GuitarFretboard.Pages.DataTemplateSelectors;

/// <summary>
/// Picks the pattern menu template by the item's type: group header, pattern, "add pattern" or
/// "add group".
/// </summary>
class PatternMenuItemDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate PatternGroupHeaderTemplate { get; set; }
    public DataTemplate PatternItemTemplate { get; set; }
    public DataTemplate AddPatternItemTemplate { get; set; }
    public DataTemplate AddPatternGroupItemTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return item switch
        {
            PatternGroupHeader => PatternGroupHeaderTemplate,
            AddPatternItem => AddPatternItemTemplate,
            AddPatternGroupItem => AddPatternGroupItemTemplate,
            _ => PatternItemTemplate,
        };
    }
}
