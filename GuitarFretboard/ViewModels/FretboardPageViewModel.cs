/*
 * Handles the fretboard page's commands and builds its fretboard state. A focus selection is the
 * set of location overlays with IsVisible false; commands shift, clear, save or load it, and apply
 * barre and muted-string indicators to it. Other commands step through the favorite scales and the
 * selectable patterns, or open pages and popups with parameters taken from the settings service.
 * They update settings first, then apply the change with SetScale or SetFretboardPattern and
 * redraw with UpdateMarkers. InitializeFretboard must run before the overlay-based commands,
 * because it creates FretLocationOverlays and Markers.
 */
using System;
using System.Collections.Generic;
using GuitarFretboard.Constants;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.ViewModels
{
    partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
    {
        /// <summary>
        /// Shifts every location overlay by offset frets, wrapping across NumberOfFrets + 1
        /// positions (frets 0 through NumberOfFrets), then redraws the fretboard.
        /// </summary>
        private void ExecuteMoveFocusSelectionCommand(int offset)
        {
            // Negating here also flips the direction that the telemetry call at the end reports,
            // because it reads the sign after this step.
            if (IsLefty)
            {
                offset = -offset;
            }

            FretLocationOverlays.ForEach(x =>
            {
                var nextExpectedFret = (x.Fret + offset);

                // An overlay whose move would leave the 0..NumberOfFrets range is made visible, so
                // it drops out of the focus selection before it wraps. For example, with 12 frets
                // and offset +1, an overlay at fret 12 gives 13 and becomes visible, and
                // CycleOffset(12, 1, 13) puts it at fret 0.
                if (nextExpectedFret < 0 || nextExpectedFret > NumberOfFrets)
                {
                    x.IsVisible = true;
                }

                x.Fret = CycleOffset(x.Fret, offset, NumberOfFrets + 1);
            });

            RefreshFretboard();

            _telemetryService.TrackAction(offset < 0? "MoveFocusSelectionLeft" : "MoveFocusSelectionRight");
        }

        /// <summary>
        /// C# % keeps the sign of the dividend, so a negative remainder is shifted up by max. For
        /// example, number 0, offset -1 and max 13 give -1 % 13 = -1, which becomes 12. The result
        /// always lies in 0..max-1.
        /// </summary>
        private int CycleOffset(int number, int offset, int max)
        {
            var result = (number + offset) % max;
            return result < 0 ? max + result : result;
        }

        /// <summary>
        /// Makes the overlays visible again by calling
        /// ApplyFretboardLocationOverlaysVisibility(true), which empties the focus selection, then
        /// redraws the markers.
        /// </summary>
        private void ExecuteClearFocusSelectionCommand()
        {
            ApplyFretboardLocationOverlaysVisibility(true);
            UpdateMarkers();
            _telemetryService.TrackAction("ClearFocusSelection");
        }

        private async Task ExecuteSelectScaleCommand()
        {
            await _navigationService.NavigateAsync("SelectScalePage", null);
        }

        /// <summary>
        /// Passes the current highlighted intervals, their color and the interval spelling map
        /// built by UpdateIntervalsAndNotesMap to the popup.
        /// </summary>
        private async Task ExecuteSelectHighlightedIntervalsCommand()
        {
            var navigationParameters = new NavigationParameters
            {
                { "highlightedIntervals", _settingsService.HighlightedIntervals },
                { "highlightColor", _settingsService.HighlightedIntervalsColor },
                { "intervalsMap", _intervalsForMap },
            };

            await _navigationService.NavigateAsync("SelectHighlightedIntervalsPopup", navigationParameters);
        }

        private async Task ExecuteOpenInformationPageCommand()
        {
            // The intervals are the scale's interval offsets when a scale is set, and
            // _selectedIntervals otherwise. The two chord parameters are added only while a chord
            // is highlighted.
            var navigationParameters = new NavigationParameters
            {
                { "rootNote", _settingsService.Key.ToOffset() },
                { "intervals", _selectedScale == null ? _selectedIntervals : _selectedScale.Intervals.Select(x => x.ToOffset()).ToList() },
                { "notesMap", _notesForMap },
                { "intervalsMap", _intervalsForMap },
            };

            if (_highlightedChord != null)
            {
                navigationParameters.Add("highlightedChord", _highlightedChord);
                navigationParameters.Add("highlightedChordParentInterval", _settingsService.HighlightedChordStatingParentInterval);
            }

            await _navigationService.NavigateAsync("InformationPage",navigationParameters);
        }

        private async Task ExecuteLoadFocusSelectionCommand()
        {
            // The popup receives the key as an offset and the string count of the current tuning.
            var navigationParameters = new NavigationParameters
            {
                { "key", _settingsService.Key.ToOffset() },
                { "numberOfstrings", _tuning.StringNotes.Count() },
            };

            await _navigationService.NavigateAsync("LoadFocusSelectionPopup", navigationParameters);
        }

        private async Task ExecuteSaveFocusSelectionCommand()
        {
            bool saveNew;
            // A LastFocusSelectionId of 0 means nothing has been saved yet, so the user is not
            // asked and a new entry is always made.
            if (_settingsService.LastFocusSelectionId == 0)
            {
                saveNew = true;
            }
            else
            {
                var option = await _dialogsService.ShowActionList<string>(new[]
                {
                    "Save new",
                    "Override last",
                });

                // Any result other than the two offered options, such as a dismissed action list,
                // ends the command without navigating.
                if (option == "Save new")
                {
                    saveNew = true;
                }
                else if (option == "Override last")
                {
                    saveNew = false;
                }
                else
                {
                    return;
                }
            }

            // The hidden overlays are the focus selection being saved.
            var focusSelection = FretLocationOverlays.Where(x => !x.IsVisible).ToList();

            var navigationParameters = new NavigationParameters
            {
                { "focusSelectionId", saveNew ? 0 : _settingsService.LastFocusSelectionId },
                { "key", _settingsService.Key.ToOffset() },
                { "numberOfstrings", _tuning.StringNotes.Count() },
                { "focusSelection", focusSelection },
            };

            await _navigationService.NavigateAsync("SaveFocusSelectionPopup", navigationParameters);
        }

        /// <summary>
        /// Steps forward through the favorite scales with wraparound. It does nothing while
        /// patterns are being rearranged or before InitializeScaleSwitchButtons has loaded the
        /// favorites.
        /// </summary>
        private async Task ExecuteNextScaleCommand()
        {
            if (IsFretboardPatternsRearranging)
            {
                return;
            }

            if (_favoriteScales == null)
            {
                return;
            }

            var nextFavoriteScale = _favoriteScales.Find(x => x.Id == _settingsService.SelectedScaleId);

            // If the selected scale is not a favorite, the first favorite is used. First throws if
            // the list is empty, which the switch buttons avoid by showing only when favorites
            // exist.
            if (nextFavoriteScale == null)
            {
                nextFavoriteScale = _favoriteScales.First();
            }
            else
            {
                if (_favoriteScales.Count == 1)
                {
                    await _dialogsService.ShowMessage("Suggestion", "You have only one Favorite scale. Add more into Favorite list on Scales & Chords page to switch between them.", "OK");
                    return;
                }

                var index = _favoriteScales.IndexOf(nextFavoriteScale);

                // Wraps to the start; with 3 favorites, index 2 becomes (2 + 1) % 3 = 0.
                index = (index + 1) % _favoriteScales.Count;

                nextFavoriteScale = _favoriteScales[index];
            }

            // The old scale's pattern selection is cleared before the new scale is set, then the
            // highlighted chord is cleared, markers are redrawn and the patterns are reloaded for
            // the new scale.
            _settingsService.CleanSelectedPatternIds();

            if (PatternMenuItems != null)
            {
                CleanPattern();
            }

            _settingsService.SelectedScaleId = nextFavoriteScale.Id;
            SetScale(nextFavoriteScale);
            ClearHighlightedChord();

            UpdateMarkers();

            await LoadPatterns();
        }

        /// <summary>
        /// Mirrors the next-scale command but steps backward; a selected scale that is not a
        /// favorite starts from the last favorite.
        /// </summary>
        private async Task ExecitePreviousScaleCommand()
        {
            if (IsFretboardPatternsRearranging)
            {
                return;
            }

            if (_favoriteScales == null)
            {
                return;
            }

            var nextFavoriteScale = _favoriteScales.Find(x => x.Id == _settingsService.SelectedScaleId);

            if (nextFavoriteScale == null)
            {
                nextFavoriteScale = _favoriteScales.Last();
            }
            else
            {
                if (_favoriteScales.Count == 1)
                {
                    await _dialogsService.ShowMessage("Suggestion", "You have only one Favorite scale. Add more into Favorite list on Scales & Chords page to switch between them.", "OK");
                    return;
                }

                var index = _favoriteScales.IndexOf(nextFavoriteScale);

                // Index 0 wraps to the last favorite; otherwise the index moves back by one.
                index = index == 0
                    ? _favoriteScales.Count - 1
                    : index - 1;

                nextFavoriteScale = _favoriteScales[index];
            }

            _settingsService.CleanSelectedPatternIds();

            if (PatternMenuItems != null)
            {
                CleanPattern();
            }

            _settingsService.SelectedScaleId = nextFavoriteScale.Id;
            SetScale(nextFavoriteScale);
            ClearHighlightedChord();

            UpdateMarkers();

            await LoadPatterns();
        }

        private void ExecuteBarreIndicatorCommand()
        {
            // The new flag is applied only to the hidden overlays, so it affects the focus
            // selection alone.
            IsBarreIndicatorEnabled = !IsBarreIndicatorEnabled;

            UpdateBarre(FretLocationOverlays.Where(x => !x.IsVisible), IsBarreIndicatorEnabled);
            UpdateMarkers();

            _telemetryService.TrackProperty("PatternEditorIsBarreIndicatorEnabled", IsBarreIndicatorEnabled.ToString());
        }

        private void ExecuteMutedStringIndicatorCommand()
        {
            // As with the barre toggle, only overlays in the focus selection get the new
            // muted-string state.
            IsMutedStringIndicatorEnabled = !IsMutedStringIndicatorEnabled;

            UpdateMutedStrings(FretLocationOverlays.Where(x => !x.IsVisible), IsMutedStringIndicatorEnabled);
            UpdateMarkers();

            _telemetryService.TrackProperty("PatternEditorIsMutedStringIndicatorEnabled", IsMutedStringIndicatorEnabled.ToString());
        }

        /// <summary>
        /// Each _selectablePatterns entry pairs a pattern with an OffsetIndex, and entries with
        /// OffsetIndex 0 are base entries. When IsLocationBaseOrderWhilePatternSwitch is on, every
        /// entry is visited; when it is off, only base entries are visited.
        /// </summary>
        private async Task SelectNextPattern()
        {
            if (_selectablePatterns == null || _selectablePatterns.Count == 0)
            {
                await _dialogsService.ShowMessage("Information", NoSelectablePatternsMessage, "OK");
                return;
            }

            // A non-zero SelectedFretboardPatternId means a pattern is shown, so the command
            // advances from it. Otherwise it picks a starting entry.
            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    if (_selectablePatterns.Count < 2)
                    {
                        await _dialogsService.ShowMessage("Information", OnlyOneAvailablePatternMessage, "OK");
                        return;
                    }
                }
                else if (_selectablePatterns.Count(x => x.OffsetIndex == 0) < 2)
                {
                    await _dialogsService.ShowMessage("Information", OnlyOneAvailablePatternMessage, "OK");
                    return;
                }

                // The stored pattern id and location offset index are expected to match an entry
                // here, since First throws when none matches.
                var current = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId && x.OffsetIndex == _settingsService.SelectedFretboardPatternLocationOffsetIndex);
                var index = _selectablePatterns.IndexOf(current);

                int next;
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    next = (index + 1) % _selectablePatterns.Count;
                }
                else
                {
                    // Walks forward with wraparound until it reaches a base entry, for at most
                    // Count steps. For [A0, A1, B0, B1] with current A1 (index 1), the walk stops
                    // at B0 (index 2). From B0 it passes B1 and wraps to A0.
                    next = index;
                    for (var i = 0; i < _selectablePatterns.Count; i++)
                    {
                        next = (next + 1) % _selectablePatterns.Count;
                        if (_selectablePatterns[next].OffsetIndex == 0)
                        {
                            break;
                        }
                    }
                }

                SetFretboardPattern(_selectablePatterns[next]);
                UpdateMarkers();

                TrackSystemPatternSelectedIfNeeded(_selectablePatterns[next].PatternItem.Pattern);
                return;
            }
            else
            {
                // With no pattern shown, the first entry is chosen, or the first base entry when
                // only base entries are visited.
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    var first = _selectablePatterns.First();
                    SetFretboardPattern(first);
                    TrackSystemPatternSelectedIfNeeded(first.PatternItem.Pattern);
                }
                else
                {
                    var firstBase = _selectablePatterns.First(x => x.OffsetIndex == 0);
                    SetFretboardPattern(firstBase);
                    TrackSystemPatternSelectedIfNeeded(firstBase.PatternItem.Pattern);
                }

                UpdateMarkers();
            }

            _telemetryService.TrackAction("PatternSelectedByRightArrow");
        }

        /// <summary>
        /// Backward counterpart of SelectNextPattern, with the same two modes and the same
        /// single-entry checks.
        /// </summary>
        private async Task SelectPreviousPattern()
        {
            if (_selectablePatterns == null || _selectablePatterns.Count == 0)
            {
                await _dialogsService.ShowMessage("Information", NoSelectablePatternsMessage, "OK");
                return;
            }

            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    if (_selectablePatterns.Count < 2)
                    {
                        await _dialogsService.ShowMessage("Information", OnlyOneAvailablePatternMessage, "OK");
                        return;
                    }
                }
                else if (_selectablePatterns.Count(x => x.OffsetIndex == 0) < 2)
                {
                    await _dialogsService.ShowMessage("Information", OnlyOneAvailablePatternMessage, "OK");
                    return;
                }

                var current = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId && x.OffsetIndex == _settingsService.SelectedFretboardPatternLocationOffsetIndex);
                var index = _selectablePatterns.IndexOf(current);

                int next;
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    next = index == 0
                        ? _selectablePatterns.Count - 1
                        : index - 1;
                }
                else
                {
                    // Going backward from a location entry (OffsetIndex > 0), the first base entry
                    // reached is passed over once and the walk goes on to the previous one. For
                    // [A0, A1, B0, B1] with current B1, the walk passes B0 (the flag clears), then
                    // A1, and stops at A0. From B0 it goes to A1 and stops at A0.
                    next = index;
                    var isLocationMode = current.OffsetIndex > 0;
                    for (var i = 0; i < _selectablePatterns.Count; i++)
                    {
                        next = next == 0
                        ? _selectablePatterns.Count - 1
                        : next - 1;

                        if (_selectablePatterns[next].OffsetIndex == 0)
                        {
                            if (!isLocationMode)
                            {
                                break;
                            }
                            else
                            {
                                isLocationMode = false;
                            }
                        }
                    }
                }

                SetFretboardPattern(_selectablePatterns[next]);
                UpdateMarkers();

                TrackSystemPatternSelectedIfNeeded(_selectablePatterns[next].PatternItem.Pattern);
                return;
            }
            else
            {
                // With no pattern shown, the last entry is chosen, or the last base entry when
                // only base entries are visited.
                if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
                {
                    var last = _selectablePatterns.Last();
                    SetFretboardPattern(last);
                    TrackSystemPatternSelectedIfNeeded(last.PatternItem.Pattern);
                }
                else
                {
                    var last = _selectablePatterns.Last(x => x.OffsetIndex == 0);
                    SetFretboardPattern(last);
                    TrackSystemPatternSelectedIfNeeded(last.PatternItem.Pattern);
                }

                UpdateMarkers();
            }

            _telemetryService.TrackAction("PatternSelectedByLeftArrow");
        }

        private void UpdateFretboardStringsGauges(List<FretboardString> strings)
        {
            // Gauges are matched to strings by index, so the chosen constant array needs at least
            // as many entries as there are strings.
            var gaugues = _settingsService.IsAllStringsSameGauge
                ? AppConstants.StringsEqualGauges
                : AppConstants.StringsGauges;

            for (var i = 0; i < strings.Count; i++)
            {
                strings[i].Gauge = gaugues[i];
            }
        }

        private void UpdateFretboardStringsColors(List<FretboardString> strings, IEnumerable<Color> colors)
        {
            // Colors are matched to strings by position; ElementAt is evaluated for each string
            // index.
            for (var i = 0; i < strings.Count; i++)
            {
                strings[i].Color = colors.ElementAt(i);
            }
        }

        /// <summary>
        /// Builds the note grid for the given fret count and tuning. It creates one visible string
        /// per note of the _tuning field, then one marker and one Fill overlay for every grid note,
        /// both with that note's fret and string.
        /// </summary>
        private void InitializeFretboard(int numberOfFrets, Tuning tuning)
        {
            _fretboardNotes = _fretboardService.GenerateFretboardNotes<FretboardNoteWithInterval>(numberOfFrets, tuning.StringNotes);

            var strings = new List<FretboardString>();
            var stringsCount = _tuning.StringNotes.Count();
            for (var i = 0; i < stringsCount; i++)
            {
                strings.Add(new FretboardString { IsVisible = true });
            }

            UpdateFretboardStringsGauges(strings);
            FretboardStrings = strings;

            // SelectMany flattens the nested note grid, so Markers and FretLocationOverlays end up
            // in the same note order.
            Markers = _fretboardNotes.SelectMany(x => x)
                .Select(x => new Marker
                {
                    Fret = x.Fret,
                    String = x.String,
                    BorderColor = _settingsService.HighlightedIntervalsColor,
                })
                .ToList();

            FretLocationOverlays = _fretboardNotes.SelectMany(x => x)
                .Select(x => new FretboardLocationOverlay
                {
                    Fret = x.Fret,
                    String = x.String,
                    Type = FretboardLocationOverlayType.Fill,
                })
                .ToList();

            // Starts with a single hidden bar.
            Bars = new[]
            {
                new Bar
                {
                    IsVisible = false,
                }
            };
        }

        private async Task InitializeScaleSwitchButtons()
        {
            _favoriteScales = await _scaleService.GetFavoriteScales();
            // The scale switch buttons are shown only when at least one favorite scale exists.
            ShowSwitchScaleButtons = _favoriteScales.Any();
        }

        private async Task InitializePatterns()
        {
            // With no selected scale there are no patterns to load, so the stored pattern
            // selection is not restored.
            if (_settingsService.SelectedScaleId == 0)
            {
                return;
            }

            await LoadPatterns();

            // LoadPatterns fills _selectablePatterns first; the stored pattern and location offset
            // index are then looked up in it and reapplied.
            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                var last = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId && x.OffsetIndex == _settingsService.SelectedFretboardPatternLocationOffsetIndex);
                SetFretboardPattern(last);

                UpdateMarkers();
            }
        }

        /// <summary>
        /// Starts from the static spelling list, indexed by semitone offset, and puts each given
        /// interval into the slot of its own offset. For example, an interval with offset 3
        /// replaces entry 3. Each offset must be a valid index into the static list.
        /// </summary>
        private IEnumerable<IntervalWithEnharmonic> GetCorrectIntervalsMap(IEnumerable<IntervalWithEnharmonic> intervals)
        {
            var staticIntervals = _settingsService.StaticIntervals.ToList();
            foreach (var staticInterval in intervals)
            {
                var staticIntervalIndex = (int)staticInterval.ToOffset();
                staticIntervals[staticIntervalIndex] = staticInterval;
            }

            return staticIntervals;
        }

        /// <summary>
        /// Same placement as GetCorrectIntervalsMap, applied to notes: each given note replaces the
        /// static note at its own offset.
        /// </summary>
        private IEnumerable<NoteWithEnharmonic> GetCorrectNotesMap(IEnumerable<NoteWithEnharmonic> notes)
        {
            var staticNotes = _settingsService.StaticNotes.ToList();
            foreach (var staticNote in notes)
            {
                var staticIntervalIndex = (int)staticNote.ToOffset();
                staticNotes[staticIntervalIndex] = staticNote;
            }

            return staticNotes;
        }

        /// <summary>
        /// Rebuilds the interval and note spelling maps, along with their display-name lists, from
        /// the selected scale, the key and the two enharmonic settings.
        /// </summary>
        private void UpdateIntervalsAndNotesMap()
        {
            var intervals = _selectedScale?.Intervals;
            var correctIntervalsMap = intervals == null
                ? _settingsService.StaticIntervals
                : GetCorrectIntervalsMap(intervals);

            // With enharmonic correction off, the static intervals are used even when a scale is
            // selected.
            _intervalsForMap = _settingsService.IsCorrectIntervalsEnharmonics
                ? correctIntervalsMap
                : _settingsService.StaticIntervals;

            _intervalsMap = _intervalsForMap.Select(x => IntervalsType.GetNameForInterval(x)).ToList();

            // The key's notes for the scale intervals, ordered by offset, overwrite the static
            // notes at their offsets. Without a scale an empty array is used, which leaves the
            // static notes unchanged.
            _notesForMap = _settingsService.IsCorrectNotesEnharmonics
                ? GetCorrectNotesMap(_settingsService.Key
                    .GetNotesForIntervals(intervals ?? Array.Empty<IntervalWithEnharmonic>())
                    .OrderBy(x => x.ToOffset())
                    .ToList())
                : _settingsService.StaticNotes;

            _notesMap = _notesForMap.Select(x => NotesType.GetNameForNote(x)).ToList();

            // The chord interval map is rebuilt only while a chord is highlighted; otherwise the
            // earlier value is left as it is.
            if (_highlightedChord != null)
            {
                var highlightedChordIntervalsForMap = _settingsService.IsCorrectIntervalsEnharmonics
                    ? GetCorrectIntervalsMap(_highlightedChord.Intervals)
                    : _settingsService.StaticIntervals;

                _highlightedChordIntervalsMap = highlightedChordIntervalsForMap.Select(x => IntervalsType.GetNameForInterval(x)).ToList();
            }
        }
    }
}
