using GuitarFretboard.Models;

namespace GuitarFretboard.Pages;

#nullable disable
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AddOrEditFretboardPalettePage : BasePage
{
    public AddOrEditFretboardPalettePage()
    {
        InitializeComponent();

        // The strings entry is a group with its own expandable list; the preset swatches pick a
        // colour for the open picker.
        BindableLayout.SetItemTemplateSelector(colorSettingsLayout, new ColorSettingTemplateSelector(
            (DataTemplate)Resources["ColorSettingDataTemplate"],
            new DataTemplate(new GroupColorSettingTemplate { Root = this }.LoadDataTemplate)));
        BindableLayout.SetItemTemplate(presetColorsLayout, new DataTemplate(new ColorItemTemplate().LoadDataTemplate));
    }

    private sealed class ColorSettingTemplateSelector(DataTemplate colorSettingTemplate, DataTemplate groupColorSettingTemplate) : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
            item is GroupColorSetting ? groupColorSettingTemplate : colorSettingTemplate;
    }
}
