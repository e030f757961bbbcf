/*
 * Maps each ScaleSearchType value to the DataTemplate set for it in markup.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Pages.DataTemplateSelectors;

/// <summary>
/// Picks the scale search form by the ScaleSearchType.
/// </summary>
class ScaleSearchTypeDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate NameTemplate { get; set; }
    public DataTemplate IntervalsTemplate { get; set; }
    public DataTemplate IntervalsExactTemplate { get; set; }
    public DataTemplate NotesTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Matches item against enum constants, so a non-enum item or any value other than
        // Intervals, IntervalsExact or Notes falls back to NameTemplate.
        return item switch
        {
            ScaleSearchType.Intervals => IntervalsTemplate,
            ScaleSearchType.IntervalsExact => IntervalsExactTemplate,
            ScaleSearchType.Notes => NotesTemplate,
            _ => NameTemplate,
        };
    }
}
