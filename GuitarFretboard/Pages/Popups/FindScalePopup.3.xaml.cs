/*
 * Builds the find-scale popup by handing its view model and services, unchanged and in the same
 * order, to the BasePopup constructor, then loading the controls declared in its paired XAML
 * markup.
 */
using GuitarFretboard.Services.StateMachines;
using GuitarFretboard.Services.Translators;
using GuitarFretboard.Services.Loggers;
using GuitarFretboard.Services.InAppPurchase;
using GuitarFretboard.ViewModels.Popups;
using GuitarFretboard.Popups;
using GuitarFretboard.Services.GuitarConfig;

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
    /// <summary>
    /// All fifteen parameters go straight to the base constructor, so adding, removing or
    /// reordering a parameter there means changing this list to match.
    /// </summary>
    public FindScalePopup(
        IPopupNavigationStateMachine popupNavigationStateMachine,
        FindScalePopupViewModel viewModel,
        GuitarConfigService guitarConfigService,
        QuestionnaireService questionnaireService,
        ScaleFingeringsService scaleFingeringsService,
        ScaleFindingService scaleFindingService,
        PopupsService popupsService,
        PickerService pickerService,
        ClipboardService clipboardService,
        ShakeService shakeService,
        TranslationService translationService,
        LoggingService loggingService,
        InAppPurchaseButtonsService inAppPurchaseButtonsService,
        IntroService introService,
        AdMobService adMobService) :
        base(
            popupNavigationStateMachine,
            viewModel,
            guitarConfigService,
            questionnaireService,
            scaleFingeringsService,
            scaleFindingService,
            popupsService,
            pickerService,
            clipboardService,
            shakeService,
            translationService,
            loggingService,
            inAppPurchaseButtonsService,
            introService,
            adMobService)
    {
        // The base constructor has already finished before this runs, and the XAML-declared
        // elements stay null until this call.
        InitializeComponent();
    }
}
