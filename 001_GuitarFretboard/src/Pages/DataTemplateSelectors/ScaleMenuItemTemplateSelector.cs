using GuitarFretboard.Models;

namespace GuitarFretboard.Pages.DataTemplateSelectors
{
    /// <summary>
    /// Picks the scale menu row template by the menu item's type.
    /// </summary>
    public class ScaleMenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ScaleGroupTemplate { get; set; }
        public DataTemplate ScaleTemplate { get; set; }
        public DataTemplate ScaleWithRootTemplate { get; set; }
        public DataTemplate AddScaleTemplate { get; set; }
        public DataTemplate AddFavoriteScaleTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item switch
            {
                ScaleGroupItem => ScaleGroupTemplate,
                ScaleItem => ScaleTemplate,
                ScaleWithRootItem => ScaleWithRootTemplate,
                AddScaleItem => AddScaleTemplate,
                _ => AddFavoriteScaleTemplate
            };
        }
    }
}
