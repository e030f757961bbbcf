using GuitarFretboard.Models;

namespace GuitarFretboard.Pages.DataTemplateSelectors;

/// <summary>
/// Picks the scale menu template by the item's type: group, scale, scale with root, "add custom
/// scale" or "add favorite scale".
/// </summary>
class ScaleMenuItemDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate ScaleGroupItemTemplate { get; set; }
    public DataTemplate ScaleItemTemplate { get; set; }
    public DataTemplate ScaleWithRootItemTemplate { get; set; }
    public DataTemplate AddScaleItemTemplate { get; set; }
    public DataTemplate AddFavoriteScaleItemTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return item switch
        {
            ScaleGroupItem => ScaleGroupItemTemplate,
            ScaleWithRootItem => ScaleWithRootItemTemplate,
            AddScaleItem => AddScaleItemTemplate,
            AddFavoriteScaleItem => AddFavoriteScaleItemTemplate,
            _ => ScaleItemTemplate,
        };
    }
}
