/*
 * Builds and drives a page that lists each degree of a scale with its mode and chords. On forward
 * navigation it reads note and interval maps, the root note, the intervals and an optional
 * highlighted chord from the navigation parameters. It then loads degree data from the scale
 * service on a background task, unlocks pro items for pro users and fills in display names. On
 * back navigation it only records a refreshFretboard flag, which it passes on when it is left by
 * going back. Its commands save a selection in settings and go back with parameters describing it,
 * or open the upgrade popup for locked items.
 */
using Android.OS;

using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Navigation;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using SkiaSharp;

using AndroidX.Core.Graphics;

using Application = Microsoft.Maui.Controls.Application;
using Button = Microsoft.Maui.Controls.Button;
using Color = Microsoft.Maui.Graphics.Color;
using Point = Microsoft.Maui.Graphics.Point;
using Task = System.Threading.Tasks.Task;
using DateTime = System.DateTime;
using Enum = System.Enum;
using Exception = System.Exception;
using System.Runtime;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Linq;

using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Maui.Dispatching;
using GuitarFretboard.Controls.Fretboard;
using static System.Net.Mime.MediaTypeNames;

namespace GuitarFretboard.ViewModels;

internal class InformationPageViewModel : BaseViewModel
{
	private readonly IPurchaseService _purchaseService;
	private readonly ISettingsService _settingsService;
	private readonly IScaleService _scaleService;
	private readonly IDialogsService _dialogsService;

	private IEnumerable<ScaleDegreeInfo> _scaleDegreesInfo;
	/// <summary>
	/// Set when a page above this one returns with refreshFretboard. It is forwarded to the
	/// previous page when this page is left by going back.
	/// </summary>
	private bool _refreshFretboard;
	private string _highlightedChordName;
	private bool _isChordHighlighted = false;
	private ScaleStartingOnParentInterval _highlightedChord;



	public InformationPageViewModel(INavigationService navigationService,
		ITelemetryService telemetryService,
		IPurchaseService purchaseService,
		ISettingsService settingsService,
		IScaleService scaleService,
		IDialogsService dialogsService)
		: base(navigationService, telemetryService)
	{
		_purchaseService = purchaseService;
		_settingsService = settingsService;
		_scaleService = scaleService;
		_dialogsService = dialogsService;

		// Each user action is wrapped in a LockDelayAsyncCommand; the plain ones take no argument
		// and the generic ones receive the bound item.
		CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
		HighlightChordCommand = new LockDelayAsyncCommand<ScaleStartingOnParentInterval>(ExecuteHighlightChordCommand);
		SelectScaleCommand = new LockDelayAsyncCommand<ScaleDegreeInfo>(ExecuteSelectScaleCommand);
		ClearHighlightedChordCommand = new LockDelayAsyncCommand(ExecuteClearHighlightedChordCommand);
		SettingsCommand = new LockDelayAsyncCommand(ExecuteSettingsCommand);
	}



	public override string ScreenName => nameof(InformationPage);
	public LockDelayAsyncCommand CloseCommand { get; }
	public LockDelayAsyncCommand<ScaleStartingOnParentInterval> HighlightChordCommand { get; }
	public LockDelayAsyncCommand<ScaleDegreeInfo> SelectScaleCommand { get; }
	public LockDelayAsyncCommand ClearHighlightedChordCommand { get; }
	public LockDelayAsyncCommand SettingsCommand { get; }



	/// <summary>
	/// This property has no backing field and reads and writes settings directly. Each set raises
	/// the change and sends telemetry, even when the value is unchanged.
	/// </summary>
	public bool ShowScaleIntervalsOnScaleDegreeScales
	{
		get { return _settingsService.ShowScaleIntervalsOnScaleDegreeScales; }
		set
		{
			_settingsService.ShowScaleIntervalsOnScaleDegreeScales = value;
			RaisePropertyChanged();
			_telemetryService.TrackProperty(nameof(ShowScaleIntervalsOnScaleDegreeScales), value.ToString());
		}
	}



	public IEnumerable<ScaleDegreeInfo> ScaleDegreesInfo
	{
		get { return _scaleDegreesInfo; }
		set { SetProperty(ref _scaleDegreesInfo, value); }
	}
	public string HighlightedChordName
	{
		get => _highlightedChordName;
		set => SetProperty(ref _highlightedChordName, value);
	}
	public bool IsChordHighlighted
	{
		get => _isChordHighlighted;
		set => SetProperty(ref _isChordHighlighted, value);
	}
	public ScaleStartingOnParentInterval HighlightedChord
	{
		get => _highlightedChord;
		set => SetProperty(ref _highlightedChord, value);
	}



	public override void Initialize(NavigationParameters parameters)
	{
		base.Initialize(parameters);

		// IsBusy stays true until OnNavigatedTo finishes loading degree data; ExecuteCloseCommand
		// and ExecuteSettingsCommand do nothing while it is set.
		IsBusy = true;
	}
	public override void OnNavigatedFrom(NavigationParameters parameters)
	{
		base.OnNavigatedFrom(parameters);

		// The flag is passed back only when it is true, so the previous page sees refreshFretboard
		// only when a refresh was asked for.
		if (parameters.NavigationMode == NavigationMode.Back && _refreshFretboard == true)
		{
			parameters.Add("refreshFretboard", _refreshFretboard);
		}
	}
	public override async void OnNavigatedTo(NavigationParameters parameters)
	{
		base.OnNavigatedTo(parameters);

		// Returning from a page above this one leaves the loaded degree data as it is; only the
		// refresh flag is picked up.
		if (parameters.NavigationMode == NavigationMode.Back)
		{
			if (parameters.TryGetValue("refreshFretboard", out bool refreshFretboard))
			{
				_refreshFretboard = refreshFretboard;
			}

			return;
		}

		// The results of these lookups are ignored, so a missing map leaves its variable null, and
		// the later ElementAt calls depend on both maps being present.
		parameters.TryGetValue("notesMap", out IEnumerable<NoteWithEnharmonic> notesMap);
		parameters.TryGetValue("intervalsMap", out IEnumerable<IntervalWithEnharmonic> intervalsMap);

		// The highlighted chord is built only when both the chord and its parent interval were
		// passed.
		if (parameters.TryGetValue("highlightedChord", out ScaleInfo chord) &&
			parameters.TryGetValue("highlightedChordParentInterval", out IntervalOffset _highlightedChordParentInterval))
		{
			HighlightedChord = new ScaleStartingOnParentInterval
			{
				Scale = chord,
				ParentInterval = _highlightedChordParentInterval
			};
		}

		if (parameters.TryGetValue("rootNote", out NoteOffset rootNote) &&
			parameters.TryGetValue("intervals", out IEnumerable<IntervalOffset> intervals))
		{
			IsBusy = true;

			// The degree lookup and the name filling run on the thread pool. The finished list is
			// assigned back after the await, which raises the property change once.
			ScaleDegreesInfo = await Task.Run(async () =>
			{
				IEnumerable<ScaleDegreeInfo> scaleDegreesInfo = await _scaleService.GetScaleDegreesInfo(rootNote, intervals);

				// For pro users, IsPro is cleared on every mode and chord, so no item in the list
				// triggers the upgrade popup.
				if (_purchaseService.IsPro)
				{
					foreach (ScaleDegreeInfo s in scaleDegreesInfo)
					{
						if (s.Mode != null) s.Mode.IsPro = false;
						s.Chords.ForEach(x => x.Scale.IsPro = false);
					}
				}

				IntervalsType intervalsType = _settingsService.IntervalsType;

				scaleDegreesInfo.ForEach(x =>
				{
					// The Note and Interval enum values are used as positions in the maps. For
					// example, a Note value of 3 takes the fourth entry of notesMap, so each map
					// must list its entries in enum order.
					x.NoteWithEnharmonic = notesMap.ElementAt((int)x.Note);
					x.NoteName = _settingsService.NotesType.GetNameForNote(x.NoteWithEnharmonic);
					x.IntervalWithEnharmonic = intervalsMap.ElementAt((int)x.Interval);
					x.IntervalName = intervalsType.GetNameForInterval(x.IntervalWithEnharmonic);

					x.Chords.ForEach(a =>
					{
						if (a.Scale.Intervals != null && a.Scale.Intervals.Any())
						{
							// Chords without intervals keep their IntervalsString. A
							// three-interval chord gets three interval names separated by single
							// spaces.
							a.Scale.IntervalsString = string.Join(" ", a.Scale.Intervals.Select(i => intervalsType.GetNameForInterval(i)));
						}
					});
				});

				return scaleDegreesInfo;
			});

			if (ScaleDegreesInfo.Any())
			{
				var mode = ScaleDegreesInfo.First().Mode;
				// The page title is taken from the first degree's mode, with "Unnamed" when that
				// degree has no mode.
				Title = mode == null ? "Unnamed" : mode.Name;
			}

			IsBusy = false;
		}

		if (HighlightedChord != null)
		{
			// First throws unless some degree's Interval equals the chord's parent interval. The
			// label joins that degree's note name and the chord name with a space.
			NoteWithEnharmonic key = ScaleDegreesInfo.First(x => x.Interval == _highlightedChord.ParentInterval).NoteWithEnharmonic;
			IsChordHighlighted = true;
			HighlightedChordName = $"{_settingsService.NotesType.GetNameForNote(key)} { _highlightedChord.Scale.Name}";
		}
	}



	async Task ExecuteCloseCommand()
	{
		if (IsBusy)
			return;

		await _navigationService.GoBackAsync();
	}
	async Task ExecuteSelectScaleCommand(ScaleDegreeInfo scaleDegreeInfo)
	{
		// Degrees without a mode have nothing to open and are ignored.
		if (scaleDegreeInfo.Mode == null) return;

		// A pro mode chosen by a free user opens the upgrade popup with a message and this
		// screen's name, and nothing else happens.
		if (scaleDegreeInfo.Mode.IsPro && !_purchaseService.IsPro)
		{
			var parameters = new NavigationParameters
			{
				{ "message", "This scale is not available in the free version of the app. Please upgrade to get access to all pro scales and to be able to add unlimited number of custom scales" },
				{ NavigatedFromScreenName, ScreenName }
			};

			await _navigationService.NavigateAsync(nameof(UpgradePopup), parameters);

			return;
		}

		NoteWithEnharmonic enhramonicKey = scaleDegreeInfo.NoteWithEnharmonic;

		// Keys whose enharmonic offset is beyond ±1 are not opened directly. Only equivalents
		// within ±1 are offered, and the number of those picks the dialog.
		if (Math.Abs(enhramonicKey.Enharmonic) > 1)
		{
			var keysToSwitchTo = enhramonicKey.GetEnharmonicEquivalents().Where(x => Math.Abs(x.Enharmonic) <= 1).ToList();

			if (keysToSwitchTo.Count == 2)
			{
				// Ordering the pair fixes which key is shown as the first option and maps to
				// Accept1, and which maps to Accept2.
				keysToSwitchTo = keysToSwitchTo.OrderTwoEnharmonicEquivalents().ToList();
				var key1 = keysToSwitchTo[0];
				var key2 = keysToSwitchTo[1];

				string key1Name = _settingsService.NotesType.GetNameForNote(key1);
				string key2Name = _settingsService.NotesType.GetNameForNote(key2);

				var confirmationResult = await _dialogsService.ShowConfirmationWithTwoOptions("Confirmation",
					$"The Key {_settingsService.NotesType.GetNameForNote(enhramonicKey)} isn't supported.\n\nDo you wanna switch the Key to {key1Name} or {key2Name} enharmonic equivalents to open this mode?", key1Name, key2Name, "NO", true);

				// Decline leaves the page as it is. Any result other than Decline, Accept1 or
				// Accept2 throws NotSupportedException.
				if (confirmationResult == ConfirmationResult.Decline)
				{
					return;
				}

				if (confirmationResult == ConfirmationResult.Accept1)
				{
					enhramonicKey = key1;
				}
				else if (confirmationResult == ConfirmationResult.Accept2)
				{
					enhramonicKey = key2;
				}
				else throw new NotSupportedException("Such confirmation result isn't supported");
			}
			else if (keysToSwitchTo.Count == 1)
			{
				string key = _settingsService.NotesType.GetNameForNote(keysToSwitchTo.First());

				if (!await _dialogsService.ShowConfirmation("Confirmation",
					$"The Key {_settingsService.NotesType.GetNameForNote(enhramonicKey)} isn't supported.\n\nDo you wanna switch the Key to {key} enharmonic equivalent to open this mode?", "YES", "NO", true))
				{
					return;
				}

				// With one candidate, a plain yes/no dialog is shown and a "yes" switches to that
				// key.
				enhramonicKey = keysToSwitchTo.First();
			}
			else
			{
				// Zero or more than two equivalents within ±1 reach this branch and throw.
				throw new Exception("Can't be 3 enharmonic equivalents");
			}
		}

		_telemetryService.TrackProperty("ScaleSelected", Extensions.IntervalWithEnharmonicExtensions.Serialize(scaleDegreeInfo.Mode.Intervals));

		// Before going back, the saved pattern ids are cleared, the chosen mode is stored, and the
		// highlighted chord id is reset to 0, matching the clearHighlightedChord parameter sent
		// below.
		_settingsService.CleanSelectedPatternIds();
		_settingsService.SelectedScaleId = scaleDegreeInfo.Mode.Id;
		_settingsService.HighlightedChordId = 0;

		var navigationParameters = new NavigationParameters
		{
			{ "note", enhramonicKey },
			{ "scale", scaleDegreeInfo.Mode },
			{ "clearHighlightedChord", true }
		};

		await _navigationService.GoBackAsync(navigationParameters);
	}
	async Task ExecuteHighlightChordCommand(ScaleStartingOnParentInterval scaleDegreeChord)
	{
		// This uses the same pro gate as mode selection; a free user picking a pro chord gets the
		// upgrade popup instead.
		if (scaleDegreeChord.Scale.IsPro && !_purchaseService.IsPro)
		{
			var parameters = new NavigationParameters
			{
				{ "message", "This chord is not available in free version of the app. Please upgrade to get access to all pro scales and to be able to add unlimited number of custom scales" },
				{ NavigatedFromScreenName, ScreenName }
			};

			await _navigationService.NavigateAsync(nameof(UpgradePopup), parameters);

			return;
		}

		_telemetryService.TrackProperty("HighlightScaleDegreeChord", Extensions.IntervalWithEnharmonicExtensions.Serialize(scaleDegreeChord.Scale.Intervals));

		// The chord id and its parent interval are saved together, so the chord can be restored
		// with its starting degree, and the chord itself is also passed back as highlightChord.
		_settingsService.HighlightedChordId = scaleDegreeChord.Scale.Id;
		_settingsService.HighlightedChordStatingParentInterval = scaleDegreeChord.ParentInterval;

		var parameters2 = new NavigationParameters
		{
			{ "highlightChord", scaleDegreeChord }
		};

		await _navigationService.GoBackAsync(parameters2);
	}
	async Task ExecuteClearHighlightedChordCommand()
	{
		// Resetting the id to 0 clears the saved chord, and the clearHighlightedChord flag tells
		// the previous page to drop its highlight as well.
		_settingsService.HighlightedChordId = 0;

		var parameters = new NavigationParameters
		{
			{ "clearHighlightedChord", true }
		};

		await _navigationService.GoBackAsync(parameters);
	}
	async Task ExecuteSettingsCommand()
	{
		if (IsBusy)
			return;

		// Opens the highlight settings popup with no parameters. A change made there can come back
		// as refreshFretboard through OnNavigatedTo.
		await _navigationService.NavigateAsync(NavigationKeys.ScaleChordHighlightSettingPopup, null);
	}
}
