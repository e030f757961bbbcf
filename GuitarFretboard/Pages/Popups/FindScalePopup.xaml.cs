/*
 * Code-behind for a popup that builds its item templates in code and reacts when the bound view
 * model reports that the search type is changing. While a view model is bound, its
 * SearchTypeIsChangingFrom event is handled here. When the binding context is cleared, the handler
 * is removed and the reference dropped.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Shapes;

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
    private FindScalePopupViewModel? _viewModel;

    public FindScalePopup()
    {
        InitializeComponent();

        // Templates are set after InitializeComponent, because the named layout and resources only
        // exist once the markup is loaded.
        BindableLayout.SetItemTemplate(searchTypesLayout, CreateSearchTypeTemplate());
        Resources["IntervalButtonTemplate"] = CreateIntervalButtonTemplate();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if (BindingContext != null)
        {
            this._viewModel = (FindScalePopupViewModel)this.BindingContext;

            this._viewModel.SearchTypeIsChangingFrom += this.SearchTypeIsChangingFrom;
        }
        else
        {
            if (this._viewModel != null)
            {
                // Detaching the handler stops the view model's event from keeping a reference to
                // this popup.
                this._viewModel.SearchTypeIsChangingFrom -= this.SearchTypeIsChangingFrom;
                this._viewModel = null;
            }
        }
    }

    private void SearchTypeIsChangingFrom(ScaleSearchType type)
    {
        // Only a change away from name search walks the presented elements and unfocuses each
        // Entry found, so none stays focused.
        if (type == ScaleSearchType.Name)
        {
            this.dataTemplatePresenter.IterateThroughtVisualElements((x) =>
            {
                if (x is Entry elem)
                {
                    elem.Unfocus();
                    return true;
                }

                return false;
            });
        }
    }
}
