using GuitarFretboard.Models;

namespace GuitarFretboard.Pages.DataTemplateSelectors
{
    /// <summary>
    /// Picks the search form for a ScaleSearchType.
    /// </summary>
    public class ScaleSearchTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NameTemplate { get; set; }
        public DataTemplate IntervalsTemplate { get; set; }
        public DataTemplate IntervalsExactTemplate { get; set; }
        public DataTemplate NotesTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (ScaleSearchType)item switch
            {
                ScaleSearchType.Name => NameTemplate,
                ScaleSearchType.Intervals => IntervalsTemplate,
                ScaleSearchType.IntervalsExact => IntervalsExactTemplate,
                _ => NotesTemplate
            };
        }
    }
}
