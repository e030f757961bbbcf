using System.Diagnostics.Metrics;
using System.Text.Json;
using Android.Content;
using AndroidX.Core.View;
using Firebase;
using FFImageLoading.Maui;
using GuitarFretboard.Controls;
using GuitarFretboard.Handlers;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.EarTrainer;
using GuitarFretboard.Pages.FretboardTrainer;
using GuitarFretboard.Pages.MelodyTrainer;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Platforms.Android.Helpers;
using GuitarFretboard.Platforms.Android.Services;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Timer;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.EarTrainer;
using GuitarFretboard.ViewModels.FretboardTrainer;
using GuitarFretboard.ViewModels.MelodyTrainer;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Plugin.InAppBilling;
using Plugin.MauiMTAdmob;
using Plugin.MauiMTAdmob.Extra;
using Sentry;
using Application = Microsoft.Maui.Controls.Application;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using SkiaSharp.Views.Maui.Controls.Hosting;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace GuitarFretboard;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
            .UseNavigation(RegisterPages)
			.UseFFImageLoading()
			.RemoveLoggingForFFImageLoading()
			.UseMauiMTAdmob()
			.UseSkiaSharp()
            .UseSentry()
			.RegisterFirebase()
			.RegisterAdMob()
			.RegisterBackupService()
			.MakeFullScreen()
			.InitializeSound()
			.StopMetronomeWhenLeavingApp()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("Roboto-Regular.ttf", "MainFont");
				fonts.AddFont("Roboto-Bold.ttf", "MainBoldFont");
            })
            .ConfigureMauiHandlers(config => 
                {
                    config.AddHandler(typeof(Controls.ZoomableScrollView), typeof(Handlers.ZoomableScrollViewHandler));
					config.AddHandler(typeof(BorderlessEntry), typeof(Handlers.BorderlessEntryHandler));
                });

		// Register services
		builder.Services.RegisterServices();

		CustomScrollViewHandler.Initialize();

		CustomizeLayoutHandler();

		return builder.Build();
	}

    private static void RegisterPages(IPageRegistry registry)
    {
        registry.RegisterForNavigation<StartupPage, StartupPageViewModel>("StartupPage");
        registry.RegisterForNavigation<FretboardPage, FretboardPageViewModel>("FretboardPage");
        registry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>("SettingsPage");
        registry.RegisterForNavigation<SelectScalePage, SelectScalePageViewModel>("SelectScalePage");
        registry.RegisterForNavigation<AddOrEditScalePage, AddOrEditScalePageViewModel>("AddOrEditScalePage");
        registry.RegisterForNavigation<SelectScalePalettePage, SelectScalePalettePageViewModel>("SelectScalePalettePage");
        registry.RegisterForNavigation<AddOrEditScalePalettePage, AddOrEditScalePalettePageViewModel>("AddOrEditScalePalettePage");
        registry.RegisterForNavigation<SelectFretboardPalettePage, SelectFretboardPalettePageViewModel>("SelectFretboardPalettePage");
        registry.RegisterForNavigation<AddOrEditFretboardPalettePage, AddOrEditFretboardPalettePageViewModel>("AddOrEditFretboardPalettePage");
        registry.RegisterForNavigation<AddOrEditTuningPage, AddOrEditTuningPageViewModel>("AddOrEditTuningPage");
        registry.RegisterForNavigation<SelectTuningPage, SelectTuningPageViewModel>("SelectTuningPage");
        registry.RegisterForNavigation<UpgradePage, UpgradePageViewModel>("UpgradePage");
        registry.RegisterForNavigation<InformationPage, InformationPageViewModel>("InformationPage");
        registry.RegisterForNavigation<FretboardDotsSettingsPage, FretboardDotsSettingsPageViewModel>("FretboardDotsSettingsPage");
        
        registry.RegisterForNavigation<SelectTrainerGamePage, SelectTrainerGamePageViewModel>("SelectTrainerGamePage");
        registry.RegisterForNavigation<FretboardTrainerIdentifyNotePage, FretboardTrainerIdentifyNotePageViewModel>("FretboardTrainerIdentifyNotePage");
        registry.RegisterForNavigation<FretboardTrainerFindNotePage, FretboardTrainerFindNotePageViewModel>("FretboardTrainerFindNotePage");
        registry.RegisterForNavigation<FretboardTrainerFindAllNotesPage, FretboardTrainerFindAllNotesPageViewModel>("FretboardTrainerFindAllNotesPage");
        registry.RegisterForNavigation<FretboardTrainerFindAllNotesGuidedByStringPage, FretboardTrainerFindAllNotesGuidedByStringPageViewModel>("FretboardTrainerFindAllNotesGuidedByStringPage");
        registry.RegisterForNavigation<FretboardTrainerFindAllNotesGuidedByFretPage, FretboardTrainerFindAllNotesGuidedByFretPageViewModel>("FretboardTrainerFindAllNotesGuidedByFretPage");
        registry.RegisterForNavigation<FretboardTrainerFindAllNotesStartGuidedByStringPage, FretboardTrainerFindAllNotesStartGuidedByStringPageViewModel>("FretboardTrainerFindAllNotesStartGuidedByStringPage");
        registry.RegisterForNavigation<FretboardTrainerFindAllNotesStartGuidedByFretPage, FretboardTrainerFindAllNotesStartGuidedByFretPageViewModel>("FretboardTrainerFindAllNotesStartGuidedByFretPage");
        registry.RegisterForNavigation<FretboardTrainerFindNoteOnFretPage, FretboardTrainerFindNoteOnFretPageViewModel>("FretboardTrainerFindNoteOnFretPage");
        registry.RegisterForNavigation<FretboardTrainerFindNoteOnStringPage, FretboardTrainerFindNoteOnStringPageViewModel>("FretboardTrainerFindNoteOnStringPage");
        registry.RegisterForNavigation<FretboardTrainerIdentifyIntervalPage, FretboardTrainerIdentifyIntervalPageViewModel>("FretboardTrainerIdentifyIntervalPage");
        registry.RegisterForNavigation<FretboardTrainerFindIntervalPage, FretboardTrainerFindIntervalPageViewModel>("FretboardTrainerFindIntervalPage");
        registry.RegisterForNavigation<FretboardTrainerFindIntervalOnFretPage, FretboardTrainerFindIntervalOnFretPageViewModel>("FretboardTrainerFindIntervalOnFretPage");
        registry.RegisterForNavigation<FretboardTrainerFindIntervalOnStringPage, FretboardTrainerFindIntervalOnStringPageViewModel>("FretboardTrainerFindIntervalOnStringPage");
        registry.RegisterForNavigation<FretboardTrainerFindScaleNotesPage, FretboardTrainerFindScaleNotesPageViewModel>("FretboardTrainerFindScaleNotesPage");
        registry.RegisterForNavigation<FretboardTrainerFindScaleIntervalsPage, FretboardTrainerFindScaleIntervalsPageViewModel>("FretboardTrainerFindScaleIntervalsPage");
        
        registry.RegisterForNavigation<EarTrainerIdentifyNotePage, EarTrainerIdentifyNotePageViewModel>("EarTrainerIdentifyNotePage");
        registry.RegisterForNavigation<EarTrainerIdentifyIntervalPage, EarTrainerIdentifyIntervalPageViewModel>("EarTraininaIdentifyIntervalPage");
        registry.RegisterForNavigation<EarTrainerIdentifyIntervalWithFixedRootPage, EarTrainerIdentifyIntervalWithFixedRootPageViewModel>("EarTrainingIdentifyIntervalWithFixedRootPage");
        
        registry.RegisterForNavigation<MelodyTrainerIntervalRelativeToPreviousNotePage, MelodyTrainerIntervalRelativeToPreviousNotePageViewModel>("MelodyTrainerIntervalRelativeToPreviousNotePage");
        registry.RegisterForNavigation<MelodyTrainerIntervalRelativeToRootPage, MelodyTrainerIntervalRelativeToRootPageViewModel>("MelodyTrainerIntervalRelativeToRootPage");
        registry.RegisterForNavigation<MelodyTrainerNotesPage, MelodyTrainerNotesPageViewModel>("MelodyTrainerNotesPage");
        registry.RegisterForNavigation<MelodyTrainerDirectionWithIntervalPage, MelodyTrainerDirectionWithIntervalPageViewModel>("MelodyTrainerDirectionWithIntervalPage");
        
        registry.RegisterForNavigation<NotesTypeSettingsPage, NotesTypeSettingsPageViewModel>("NotesTypeSettingsPage");
        registry.RegisterForNavigation<IntervalsTypeSettingsPage, IntervalsTypeSettingsPageViewModel>("IntervalsTypeSettingsPage");
        
        registry.RegisterPopupForNavigation<SelectNotePopup, SelectNotePopupViewModel>("SelectNotePopup");
        registry.RegisterPopupForNavigation<SelectIntervalsHighlightsPopup, SelectIntervalsHighlightsPopupViewModel>("SelectHighlightedIntervalsPopup");
        registry.RegisterPopupForNavigation<ColorPickerPopup, ColorPickerPopupViewModel>("ColorPickerPopup");
        registry.RegisterPopupForNavigation<UpgradePopup, UpgradePopupViewModel>("UpgradePopup");
        registry.RegisterPopupForNavigation<UpgradedPopup, UpgradedPopupViewModel>("UpgradedPopup");
        registry.RegisterPopupForNavigation<MessagePopup, MessagePopupViewModel>("MessagePopup");
        registry.RegisterPopupForNavigation<ConfirmationPopup, ConfirmationPopupViewModel>("ConfirmationPopup");
        registry.RegisterPopupForNavigation<ConfirmationWithTwoOptionsPopup, ConfirmationWithTwoOptionsPopupViewModel>("ConfirmationWithTwoOptionsPopup");
        registry.RegisterPopupForNavigation<EntryPopup, EntryPopupViewModel>("EntryPopup");
        registry.RegisterPopupForNavigation<FullScreenConfirmationPopup, FullScreenConfirmationPopupViewModel>("FullscreenConfirmationPopup");
        registry.RegisterPopupForNavigation<ActionListPopup, ActionListPopupViewModel>("ActionListPopup");
        registry.RegisterPopupForNavigation<ScaleChordHighlightSettingsPopup, ScaleChordHighlightSettingsPopupViewModel>("ScaleChordHighlightSettingPopup");
        registry.RegisterPopupForNavigation<SelectNumberPopup, SelectNumberPopupViewModel>("SelectNumberPopup");
        registry.RegisterPopupForNavigation<SaveFocusSelectionPopup, SaveFocusSelectionPopupViewModel>("SaveFocusSelectionPopup");
        registry.RegisterPopupForNavigation<LoadFocusSelectionPopup, LoadFocusSelectionPopupViewModel>("LoadFocusSelectionPopup");
        registry.RegisterPopupForNavigation<SnapshotPopup, SnapshotPopupViewModel>("SnapshotPopup");
        registry.RegisterPopupForNavigation<TextSectionsPopup, TextSectionsPopupViewModel>("TextSectionsPopup");
        registry.RegisterPopupForNavigation<SelectIntervalsPopup, SelectIntervalsPopupViewModel>("SelectIntervalsPopup");
        registry.RegisterPopupForNavigation<AddOrEditFretboardPatternPopup, AddOrEditFretboardPatternPopupViewModel>("AddOrEditFretboardPatternPopup");
        registry.RegisterPopupForNavigation<PatternsSettingsPopup, PatternsSettingsPopupViewModel>("PatternsSettingsPopup");
        registry.RegisterPopupForNavigation<EnharmonicsSettingsPopup, EnharmonicsSettingsPopupViewModel>("EnharmonicsSettingsPopup");
        registry.RegisterPopupForNavigation<MetronomePopup, MetronomePopupViewModel>("MetronomePopup");
        registry.RegisterPopupForNavigation<FindScalePopup, FindScalePopupViewModel>("FindScalePopup");
        
        registry.StartPageKey = "StartupPage";
        registry.WrapStartPageIntoNavigationPage = true;
    }

    private static void RegisterServices(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton(CrossInAppBilling.Current as IInAppBilling);
        serviceCollection.AddSingleton<ITestService, TestService>();
        serviceCollection.AddSingleton<IBackupService, BackupService>();
        serviceCollection.AddSingleton<IGalleryService, GalleryService>();
        serviceCollection.AddSingleton<INotePlayerService, NotePlayerService>();
        serviceCollection.AddSingleton<IRateService, RateService>();
        serviceCollection.AddSingleton<ISafeAreaService, SafeAreaService>();
        serviceCollection.AddSingleton<IFirebaseAnalyticsService, FirebaseAnalyticsService>();
        serviceCollection.AddSingleton<IMetronomeBeepService, MetronomeBeepService>();

        serviceCollection.AddSingleton<IUIThreadDispatcher, UIThreadDispatcher>();

        serviceCollection.AddSingleton<IFretboardService, FretboardService>();
        serviceCollection.AddSingleton<ISettingsService, SettingsService>();
        serviceCollection.AddSingleton<IDatabaseService, DatabaseService>();
        serviceCollection.AddSingleton<ISeedDataService, SeedDataService>();
        serviceCollection.AddSingleton<IScaleService, ScaleService>();
        serviceCollection.AddSingleton<ITuningService, TuningService>();
        serviceCollection.AddSingleton<IFretboardPatternService, FretboardPatternService>();
        serviceCollection.AddSingleton<IScalePaletteService, ScalePaletteService>();
        serviceCollection.AddSingleton<IFretboardPaletteService, FretboardPaletteService>();
        serviceCollection.AddSingleton<IPurchaseService, PurchaseService>();
        serviceCollection.AddSingleton<ITelemetryService, TelemetryService>();
        serviceCollection.AddSingleton<IDialogsService, DialogsService>();
        serviceCollection.AddSingleton<IConnectivityService, ConnectivityService>();
        serviceCollection.AddSingleton<IEmailService, EmailService>();
        
        serviceCollection.AddSingleton<IAdService, AdService>();
        serviceCollection.AddSingleton<IFocusSelectionService, FocusSelectionService>();
        serviceCollection.AddSingleton<IWhatsNewService, WhatsNewService>();
        
        serviceCollection.AddSingleton<IFavoriteScaleService, FavoriteScaleService>();

        serviceCollection.AddSingleton<ITimerService, TimerService>();
        serviceCollection.AddSingleton<IMetronomeService, MetronomeService>();
        serviceCollection.AddSingleton<INoteTrackPlayerService, NoteTrackPlayerService>();
        serviceCollection.AddSingleton<IMelodyGenerationService, MelodyGenerationService>();
        serviceCollection.AddSingleton<IHapticFeedbackService, HapticFeedbackService>();
    }

	private static MauiAppBuilder RegisterFirebase(this MauiAppBuilder builder)
	{
		builder.ConfigureLifecycleEvents(events => {
#if ANDROID
			events.AddAndroid(android => android.OnCreate((activity, _) => {
				if (activity is MainActivity) {
					FirebaseApp.InitializeApp(activity);
				}
			}));
#endif
		});
		return builder;
	}

	private static MauiAppBuilder RegisterAdMob(this MauiAppBuilder builder)
	{
		builder.ConfigureLifecycleEvents(events => {
#if ANDROID
			events.AddAndroid(android => android.OnCreate((activity, _) => {
				if (activity is MainActivity) {
					CrossMauiMTAdmob.Current.Init((MauiAppCompatActivity)activity, "ca-app-pub-0000000000000000~0000000000", null, null,
						null, false,
						false, null, false,
						DebugGeography.Disabled, true);
				}
			}));
#endif
		});
		return builder;
	}

	private static MauiAppBuilder RegisterBackupService(this MauiAppBuilder builder)
	{
		builder.ConfigureLifecycleEvents(events => {
#if ANDROID
			events.AddAndroid(android => android.OnActivityResult((activity, requestCode, resultCode, data) =>
			{
				IBackupService backupService = Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService<IBackupService>();
				(backupService as BackupService).OnActivityResult(requestCode, resultCode, data);
			}));
#endif
        });
        return builder;
    }

    private static MauiAppBuilder MakeFullScreen(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(events => {
#if ANDROID
            events.AddAndroid(android => android.OnCreate((activity, _) => {
                if (activity is MainActivity mainActivity) {
                    WindowCompat.SetDecorFitsSystemWindows(activity.Window, false);
                    var controller = WindowCompat.GetInsetsController(activity.Window, activity.Window.DecorView);
                    controller.Hide(WindowInsetsCompat.Type.SystemBars());
                    controller.SystemBarsBehavior =
                        WindowInsetsControllerCompat.BehaviorShowTransientBarsBySwipe;
                }
            }));
#endif
        });
        return builder;
    }
    
    private static MauiAppBuilder UseSentry(this MauiAppBuilder builder)
    {
		return builder.UseSentry(options => {
#if RELEASE
            options.Dsn = "https://examplePublicKey@o0.ingest.sentry.example/0";
            options.Environment = "Android Production";
			options.ReportAssembliesMode = ReportAssembliesMode.None;
#endif
            options.MaxBreadcrumbs = 20;
            options.SetBeforeBreadcrumb((breadcrumb) =>
            {
                if(breadcrumb.Category == "Custom")
                {
                    return breadcrumb;
                }
                return null;
            });
		});
    }
    
    private static MauiAppBuilder InitializeSound(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(events => {
#if ANDROID
            events.AddAndroid(android => android.OnCreate((activity, _) => {
                if (activity is MainActivity) {
                    // The hardware volume keys change the music stream the samples play on.
                    activity.VolumeControlStream = Android.Media.Stream.Music;
                }
            }));
#endif
        });
        return builder;
    }

    private static void CustomizeLayoutHandler()
    {
        Microsoft.Maui.Handlers.LayoutHandler.Mapper.AppendToMapping("Custom", (handler, view) =>
        {
	        if (view is Microsoft.Maui.Controls.Layout layout)
		        layout.IgnoreSafeArea = true;
        });
    }

    private static MauiAppBuilder StopMetronomeWhenLeavingApp(this MauiAppBuilder builder)
    {
        builder.ConfigureLifecycleEvents(lifecycle => {
#if ANDROID
	        lifecycle.AddAndroid(android => android.OnPause(activity =>
	        {
		        if (activity is not MainActivity mainActivity)
			        return;
		        
		        var settingsService = Application.Current.Handler.MauiContext.Services.GetService<ISettingsService>();
                if (settingsService.StopMetronomeWhenLeavingApp)
                {
                    var metronomeService = Application.Current.Handler.MauiContext.Services.GetService<IMetronomeService>();
                    metronomeService.Stop();
                }
            }));
#endif
        });
        return builder;
    }
    
    private static MauiAppBuilder RemoveLoggingForFFImageLoading(this MauiAppBuilder builder)
    {
	    builder.Services.AddSingleton<FFImageLoading.Helpers.IMiniLogger, MiniLoggerThatDoesNothing>();
	    return builder;
    }

    private class MiniLoggerThatDoesNothing : FFImageLoading.Helpers.IMiniLogger
    {
	    public void Debug(string message)
	    {
		    
	    }

	    public void Error(string errorMessage)
	    {
	    }

	    public void Error(string errorMessage, Exception ex)
	    {
	    }
    }
}
