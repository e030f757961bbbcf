/*
 * A Border subclass that carries a selection flag and two Style values as bindable properties, so
 * XAML can set, bind or style each of them. The properties are stored through the
 * bindable-property system.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace GuitarFretboard.Controls
{
    public partial class SelectableContentView : Border
    {
        /// <summary>
        /// Registered under the name "IsSelected" with this class as owner, so XAML setters and
        /// bindings resolve to it.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
                                                                        "IsSelected",
                                                                        typeof(bool), 
                                                                        typeof(SelectableContentView), 
                                                                        null);

        /// <summary>
        /// Holds the style for the selected state; it pairs with NotSelectedStyle below.
        /// </summary>
        public static readonly BindableProperty SelectedStyleProperty = BindableProperty.Create(
            "SelectedStyle",
            typeof(Style), 
            typeof(SelectableContentView), 
            null);

        public static readonly BindableProperty NotSelectedStyleProperty = BindableProperty.Create(
            "NotSelectedStyle",
            typeof(Style), 
            typeof(SelectableContentView), 
            null);

        /// <summary>
        /// The wrappers use GetValue/SetValue instead of fields, so bindings, styles and triggers
        /// see each change.
        /// </summary>
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public Style SelectedStyle { get => (Style)GetValue(SelectedStyleProperty); set => SetValue(SelectedStyleProperty, value); }
        public Style NotSelectedStyle { get => (Style)GetValue(NotSelectedStyleProperty); set => SetValue(NotSelectedStyleProperty, value); }

        public SelectableContentView()
        {
            // Loads the partial class's companion XAML markup, which must happen before its
            // markup-defined content exists.
            InitializeComponent();
        }
    }
}
