/*
 * Handles the fretboard page's user actions: changing the key, tapping and long-pressing frets,
 * editing the focus mask, and switching or stepping through patterns. SelectKey stores the new
 * key, recomputes intervals for the whole board and may shift the saved focus mask via
 * GetFretRangeOffsetToTransposeToKeyWithoutTruncationIfPossible and MoveLocationsToNewRoot. It
 * then recomputes pattern locations and revalidates the selected and last-selected pattern. A tap
 * goes to exactly one handler, in priority order: stop playback, edit a pattern mask, edit the
 * focus mask, or toggle an interval and look for a matching scale. The focus commands share
 * FretLocationOverlays, where a hidden overlay marks a focused location, and persist results
 * through _settingsService.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Windows.Input;
using GuitarFretboard.Controls.Fretboard;
using LocationOffset = GuitarFretboard.Models.NoteOffset;

namespace GuitarFretboard.ViewModels;

partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
{
    /// <summary>
    /// Returns at once only when both note and spelling match. A respelling still updates the key,
    /// but if ToOffset maps both spellings to the same offset, the focus prompts are skipped by the
    /// previousRoot != newRoot test.
    /// </summary>
    async Task SelectKey(NoteWithEnharmonic key)
    {
        if (_settingsService.Key.Note == key.Note && _settingsService.Key.Enharmonic == key.Enharmonic)
            return;

        // The old key and offset must be read before the setting is overwritten; the prompt text
        // and the transpose distance both need them.
        var previousKey = _settingsService.Key;
        var previousRoot = previousKey.ToOffset();
        _settingsService.Key = key;
        RaisePropertyChanged(nameof(SelectedRootNoteName));
        UpdateIntervalsAndNotesMap();
        var newRoot = key.ToOffset();
        // Interval labels on every fretboard note are recomputed against the new root before the
        // focus, chord and pattern steps below read them.
        _fretboardService.ApplyInvervals<FretboardNoteWithInterval>(_fretboardNotes, newRoot);
        // Runs only when a focus mask is saved and the root offset actually moved.
        if (IsFocused && previousRoot != newRoot)
        {
            var transpose = false;
            // Both None and AlwaysAsk show the prompt. None also asks below for a lasting
            // preference.
            if (_settingsService.FocusKeyChangeAction == FocusKeyChangeAction.None
                || _settingsService.FocusKeyChangeAction == FocusKeyChangeAction.AlwaysAsk)
            {
                transpose = await _dialogsService.ShowConfirmation(
                    title: "Key change",
                    message: $"You are changing the key from {NotesType.GetNameForNote(previousKey)} to {NotesType.GetNameForNote(key)}.\n" +
                             $"Do you wish to try to transpose focus mask to the new key?",
                    acceptButtonTitle: "YES",
                    declineButtonTitle: "NO");
            }
            else if (_settingsService.FocusKeyChangeAction == FocusKeyChangeAction.AlwaysTranspose)
                transpose = true;
            else if (_settingsService.FocusKeyChangeAction == FocusKeyChangeAction.NeverTranspose)
                transpose = false;

            // The second list depends on the first answer: its "except this time" entry saves the
            // opposite of what was just chosen. For example, YES then "Never transpose except this
            // time" transposes now but saves NeverTranspose.
            if (_settingsService.FocusKeyChangeAction == FocusKeyChangeAction.None)
            {
                var actionList = transpose
                    ? new List<string> { "Always transpose", "Always ask", "Never transpose except this time" }
                    : new List<string> { "Never transpose", "Always ask", "Always transpose except this time" };
                var action = await _dialogsService.ShowActionList(actionList);
                // If the list is dismissed, no branch matches and the setting stays None, so
                // both prompts appear again on the next key change.
                if (action == "Always transpose" || action == "Always transpose except this time")
                    _settingsService.FocusKeyChangeAction = FocusKeyChangeAction.AlwaysTranspose;
                else if (action == "Never transpose" || action == "Never transpose except this time")
                    _settingsService.FocusKeyChangeAction = FocusKeyChangeAction.NeverTranspose;
                else if (action == "Always ask")
                    _settingsService.FocusKeyChangeAction = FocusKeyChangeAction.AlwaysAsk;

                _telemetryService.TrackProperty("FocusKeyChangeAction", _settingsService.FocusKeyChangeAction.ToString());
                await _dialogsService.ShowMessage("Information", "You can change this setting later in the Menu -> Settings page");
            }

            // Transposing replaces the stored mask. Locations that cannot fit on the board after
            // the shift are dropped.
            if (transpose)
                _settingsService.FocusedFretLocations = MoveLocationsToNewRoot(previousRoot, newRoot, _settingsService.FocusedFretLocations);
        }

        // The highlighted chord is re-applied so its notes follow the new key.
        if (_highlightedChord != null)
            ApplyHighlightedChord(_settingsService.HighlightedChordStatingParentInterval, _highlightedChord);
        if (PatternMenuItems != null)
        {
            // Only PatternItem entries are recalculated; other menu entries are left as they are.
            PatternMenuItems.ForEach(x =>
            {
                if (x is PatternItem patternItem)
                {
                    CalculatePatternLocationsForKey(patternItem, newRoot);
                    UpdatePatternCanBeSelected(patternItem, newRoot, _settingsService.ScopedPatternGroupId);
                }
            });
            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                var patternItem = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId).PatternItem;
                // && binds tighter than ||, so the pattern is dropped if it is keyed to another
                // root, or if it has no locations in the new key.
                if (patternItem.Pattern.IsKeySpecific && patternItem.Pattern.Key != newRoot || !patternItem.LocationOffsets.Any())
                {
                    CleanPattern();
                }
            }
            // The remembered pattern is forgotten under the same rule, so the toolbar toggle will
            // not restore a pattern that no longer fits.
            if (_settingsService.LastSelectedFretboardPatternId != 0)
            {
                var patternItem = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.LastSelectedFretboardPatternId).PatternItem;
                if (patternItem.Pattern.IsKeySpecific && patternItem.Pattern.Key != newRoot || !patternItem.LocationOffsets.Any())
                {
                    _settingsService.LastSelectedFretboardPatternId = 0;
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                }
            }
            // The selectable list must be rebuilt before the lookups below, because its entries
            // are created per pattern and per location index.
            UpdateSelectablePatternList(PatternMenuItems);
            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                var patternLocation = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId && x.OffsetIndex == 0);
                // Clamps to the last location the pattern still has in the new key. For example, a
                // saved index of 4 with 3 locations becomes 2.
                if (_settingsService.SelectedFretboardPatternLocationOffsetIndex >= patternLocation.PatternItem.LocationOffsets.Count)
                    _settingsService.SelectedFretboardPatternLocationOffsetIndex = patternLocation.PatternItem.LocationOffsets.Count - 1;
                patternLocation = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId &&
                                x.OffsetIndex == _settingsService.SelectedFretboardPatternLocationOffsetIndex);
                SetFretboardPattern(patternLocation);
            }
            if (_settingsService.LastSelectedFretboardPatternId != 0)
            {
                var patternLocation = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.LastSelectedFretboardPatternId && x.OffsetIndex == 0);
                if (_settingsService.LastSelectedFretboardPatternLocationOffsetIndex >= patternLocation.PatternItem?.LocationOffsets.Count)
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = patternLocation.PatternItem.LocationOffsets.Count - 1;
            }
        }
    }

    /// <summary>
    /// Shifts a focus mask by the offset chosen for the fret span of the given locations and keeps
    /// only frets that land within 0..NumberOfFrets.
    /// </summary>
    IEnumerable<FretboardLocation> MoveLocationsToNewRoot(LocationOffset oldRoot, LocationOffset newRoot, IEnumerable<FretboardLocation> locations)
    {
        var offset = GetFretRangeOffsetToTransposeToKeyWithoutTruncationIfPossible(locations.Min(x => x.Fret), locations.Max(x => x.Fret), oldRoot, newRoot);

        return locations
            .Where(x => x.Fret + offset >= 0 && x.Fret + offset <= NumberOfFrets)
            .Select(x => new FretboardLocation { Fret = CycleOffset(x.Fret, offset, NumberOfFrets + 1), String = x.String })
            .ToList();
    }

    /// <summary>
    /// Adds a fixed fret offset and drops any location that would fall outside 0..NumberOfFrets;
    /// nothing wraps.
    /// </summary>
    IEnumerable<FretboardLocation> OffsetLocations(IEnumerable<FretboardLocation> locations, int offset)
    {
        return locations
            .Where(x => x.Fret + offset >= 0 && x.Fret + offset <= NumberOfFrets)
            .Select(x => new FretboardLocation { Fret = (x.Fret + offset), String = x.String })
            .ToList();
    }

    /// <summary>
    /// Picks the shorter direction that keeps the whole span on the board, or the one direction
    /// that fits, or forward if neither fits. With NumberOfFrets 12, forward 3 and backward 9:
    /// frets 2..8 give +3; frets 10..12 give -9, since 10-9 &gt;= 0 and 15 &gt; 12. Frets 5..10 fit
    /// neither way and give +3. Equal distances that both fit give the backward shift.
    /// </summary>
    int GetFretRangeOffsetToTransposeToKeyWithoutTruncationIfPossible(int startFret, int endFret, LocationOffset oldRoot, LocationOffset newRoot)
    {
        var forwardOffset = oldRoot.ForwardDistanceTo(newRoot);
        var backwardOffset = oldRoot.BackwardDistanceTo(newRoot);

        var canMoveForward = endFret + forwardOffset <= NumberOfFrets;
        var canMoveBackward = startFret - backwardOffset >= 0;

        if (!canMoveForward && !canMoveBackward)
            return forwardOffset;
        if (forwardOffset < backwardOffset && canMoveForward || !canMoveBackward)
            return forwardOffset;
        return -backwardOffset;
    }

    async Task ExecuteFretboardTapCommand(FretboardLocation tapLocation)
    {
        // A tap during playback only stops playback and does nothing else.
        if (_noteTrackPlayerService.IsPlaying)
        {
            _noteTrackPlayerService.StopSequentualPlay();
            return;
        }
        if (IsAddingPattern)
        {
            if (IsFocusSelectionNoteTool)
            {
                // While adding a pattern, only locations whose interval is selected can be
                // toggled.
                if (_selectedIntervals.Contains(_fretboardNotes[tapLocation.String][tapLocation.Fret].Interval))
                {
                    var overlay = FretLocationOverlays.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
                    overlay.IsVisible = !overlay.IsVisible;
                }
            }
            else if (IsFocusSelectionFretTool)
            {
                var overlays = FretLocationOverlays.Where(x => x.Fret == tapLocation.Fret && _selectedIntervals.Contains(_fretboardNotes[x.String][x.Fret].Interval)).ToList();
                // Majority rule: if at most half the overlays are visible, all become visible,
                // otherwise all are hidden. Of 6, 3 visible means all shown and 4 visible means
                // all hidden. An empty list does nothing.
                var isVisible = overlays.Count(x => x.IsVisible) <= overlays.Count / 2.0;
                overlays.ForEach(x => x.IsVisible = isVisible);
            }
            else if (IsFocusSelectionStringTool)
            {
                var overlays = FretLocationOverlays.Where(x => x.String == tapLocation.String && _selectedIntervals.Contains(_fretboardNotes[x.String][x.Fret].Interval)).ToList();
                var isVisible = overlays.Count(x => x.IsVisible) <= overlays.Count / 2.0;
                overlays.ForEach(x => x.IsVisible = isVisible);
            }

            // Muted strings and barres are worked out from the hidden overlays, which form the
            // pattern mask.
            if (IsMutedStringIndicatorEnabled && _settingsService.IsMutedStringIndicatorEnabled)
                ApplyMutedStrings(FretLocationOverlays.Where(x => !x.IsVisible));
            if (IsBarreIndicatorEnabled && _settingsService.IsBarreIndicatorEnabled)
                ApplyBarre(FretLocationOverlays.Where(x => !x.IsVisible));
            RefreshFretboard();
            return;
        }
        if (IsFocusing)
        {
            if (IsFocusSelectionNoteTool)
            {
                var overlay = FretLocationOverlays.First(x => x.Fret == tapLocation.Fret && x.String == tapLocation.String);
                overlay.IsVisible = !overlay.IsVisible;
            }
            else if (IsFocusSelectionFretTool)
            {
                // In focus mode the fret and string tools act on every location, not just on
                // selected intervals.
                var overlays = FretLocationOverlays.Where(x => x.Fret == tapLocation.Fret).ToList();
                var isVisible = overlays.Count(x => x.IsVisible) <= overlays.Count() / 2.0;
                overlays.ForEach(x => x.IsVisible = isVisible);
            }
            else if (IsFocusSelectionStringTool)
            {
                var overlays = FretLocationOverlays.Where(x => x.String == tapLocation.String).ToList();
                var isVisible = overlays.Count(x => x.IsVisible) <= overlays.Count() / 2.0;
                overlays.ForEach(x => x.IsVisible = isVisible);
            }
            RefreshFretboard();
            return;
        }
        // The note sounds before the lock and rearranging checks, so locked taps still play.
        var note = _fretboardNotes[tapLocation.String][tapLocation.Fret];
        if (_settingsService.IsNoteSoundEnabled)
            _notePlayerService.PlayNote(note.Note, note.Octave);
        if (IsEditingLocked)
            return;
        if (IsFretboardPatternsRearranging)
            return;
        // Changing the interval set drops any highlighted chord.
        _settingsService.HighlightedChordId = 0;
        ClearHighlightedChord();
        if (_selectedIntervals.Contains(note.Interval))
            _selectedIntervals.Remove(note.Interval);
        else
            _selectedIntervals.Add(note.Interval);
        // The list stays sorted, so the scale lookup sees intervals in ascending order whatever
        // order they were tapped in.
        _selectedIntervals = _selectedIntervals.OrderBy(x => x).ToList();
        // Pattern scope and the remembered pattern are reset because they were tied to the
        // previous interval set.
        _settingsService.ScopedPatternGroupId = 0;
        _settingsService.LastSelectedFretboardPatternId = 0;
        _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
        if (_settingsService.SelectedFretboardPatternId != 0)
            CleanPattern();

        // A set with no matching scale is kept as a custom selection: the scale is cleared, the
        // intervals are persisted, and their colors are overridden directly.
        var scale = await _scaleService.GetScaleByIntervals(_selectedIntervals);
        if (scale != null)
        {
            _settingsService.SelectedScaleId = scale.Id;
            SetScale(scale);
        }
        else
        {
            SelectedScaleName = SelectScaleHint;
            _settingsService.SelectedScaleId = 0;
            _selectedScale = null;
            _settingsService.SelectedIntervals = _selectedIntervals;
            UpdateIntervalsAndNotesMap();
            SetOverriddenIntervalsColors(_selectedIntervals);
        }
        UpdateMarkers();
        // Patterns are reloaded for the new interval set after the markers are redrawn.
        await LoadPatterns();
    }

    async Task ExecuteFretboardLongPressCommand(FretboardLocation location)
    {
        // Long press does nothing; the task completes at once.
        return;
    }
                    
    void ExecuteShowGhostNotesCommand()
    {
        // The toggle is persisted and the markers are redrawn so ghost notes appear or disappear
        // immediately.
        IsGhostNotesVisible = !IsGhostNotesVisible;
        _settingsService.IsGhostNotesVisible = IsGhostNotesVisible;
        UpdateMarkers();
        _telemetryService.TrackProperty("IsGhostNotes", IsGhostNotesVisible.ToString());
    }

    void ExecuteLockEditingCommand()
    {
        IsEditingLocked = !IsEditingLocked;
        _settingsService.IsEditingLocked = IsEditingLocked;
        _telemetryService.TrackProperty("IsLocked", IsEditingLocked.ToString());
    }

    /// <summary>
    /// Hidden overlays are the chosen focus locations. If none are hidden, the stored mask becomes
    /// null and focus is turned off.
    /// </summary>
    void ExecuteAcceptFocusCommand()
    {
        var focusedLocations = FretLocationOverlays.Where(x => !x.IsVisible).ToList();
        ApplyFretboardLocationOverlaysVisibility(false);
        if (focusedLocations.Any())
        {
            _settingsService.FocusedFretLocations = focusedLocations;
            IsFocused = true;
        }
        else
        {
            _settingsService.FocusedFretLocations = null;
            IsFocused = false;
        }
        IsFocusing = false;
        UpdateMarkers();
    }

    void ExecuteCancelFocusCommand()
    {
        // Cancel hides the overlays and leaves the stored mask and IsFocused unchanged.
        ApplyFretboardLocationOverlaysVisibility(false);
        IsFocusing = false;
        UpdateMarkers();
    }

    async Task ExecutePatternCommand()
    {
        // The toolbar button toggles the pattern. On selection it restores the remembered pattern
        // and location, otherwise it uses the first entry that can be selected.
        if (IsPatternSelected)
        {
            CleanPattern();
            UpdateMarkers();
            _telemetryService.TrackAction("PatternUnselectedFromToolbar");
        }
        else
        {
            if (_selectablePatterns == null || _selectablePatterns.Count == 0)
            {
                await _dialogsService.ShowMessage("Information", NoSelectablePatternsMessage);
                return;
            }

            if (_settingsService.LastSelectedFretboardPatternId != 0)
            {
                var patternLocation = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.LastSelectedFretboardPatternId &&
                        x.OffsetIndex == _settingsService.LastSelectedFretboardPatternLocationOffsetIndex);
                SetFretboardPattern(patternLocation);
                TrackSystemPatternSelectedIfNeeded(patternLocation.PatternItem.Pattern);
            }
            else
            {
                var patternLocation = _selectablePatterns.First(x => x.PatternItem.CanBeSelected);
                SetFretboardPattern(patternLocation);
                TrackSystemPatternSelectedIfNeeded(patternLocation.PatternItem.Pattern);
            }
            UpdateMarkers();
            _telemetryService.TrackAction("PatternSelectedFromToolbar");
        }
    }

    async Task ExecuteNextPatternCommand()
    {
        // For left-handed layouts with location-based ordering, next and previous are swapped so
        // movement follows the board's on-screen direction.
        if (IsLefty && _settingsService.IsLocationBaseOrderWhilePatternSwitch)
            await SelectPreviousPattern();
        else
            await SelectNextPattern();
    }

    async Task ExecutePreviousPatternCommand()
    {
        if (IsLefty && _settingsService.IsLocationBaseOrderWhilePatternSwitch)
            await SelectNextPattern();
        else
            await SelectPreviousPattern();
    }

    void ExecuteOpenPatternMenuCommand()
    {
        // Telemetry tells apart closing from the toolbar and closing from the menu's own close
        // command.
        IsPatternMenuOpen = !IsPatternMenuOpen;
        if (IsPatternMenuOpen)
            _telemetryService.TrackAction("PatternMenuOpened");
        else
            _telemetryService.TrackAction("PatternMenuClosedFromToolbar");
    }

    void ExecuteClosePatternMenuCommand()
    {
        IsPatternMenuOpen = false;
        _telemetryService.TrackAction("PatternMenuClosedFromMenu");
    }

    async Task ExecutePatternMenuSettingsCommand()
    {
        await _navigationService.NavigateAsync("PatternsSettingsPopup");
    }
    
    void ExecuteFocusCommand()
    {
        // Editing starts from the saved mask when focused; otherwise every overlay is shown,
        // meaning nothing is focused yet.
        if (IsFocused)
            ApplyFretboardLocationOverlaysVisibilty(_settingsService.FocusedFretLocations);
        else
            ApplyFretboardLocationOverlaysVisibility(true);
        IsFocusing = true;
        UpdateMarkers();
        _telemetryService.TrackAction("FretsFocus");
    }

    async Task ExecuteOpenEnharmonicsSettingsCommand()
    {
        await _navigationService.NavigateAsync("EnharmonicsSettingsPopup");
    }
    
    void ExecuteClearFocusCommand()
    {
        // Clearing also resets LastFocusSelectionId, so no saved focus selection stays marked as
        // active.
        _settingsService.FocusedFretLocations = null;
        _settingsService.LastFocusSelectionId = 0;
        ApplyFretboardLocationOverlaysVisibility(false);
        IsFocusing = false;
        UpdateMarkers();
        IsFocused = false;
        _telemetryService.TrackAction("ClearFocus");
    }

    void ExecuteChangeFocusSelectionToolCommand(FocusSelectionTool focusSelectionTool)
    {
        FocusSelectionTool = focusSelectionTool;
        _settingsService.FocusSelectionTool = focusSelectionTool;
        // Enum values without a case keep the previous instruction message.
        switch (focusSelectionTool)
        {
            case FocusSelectionTool.Note:
                FocusInstructionMessage = "Select notes you want to focus on";
                break;
            case FocusSelectionTool.Fret:
                FocusInstructionMessage = "Select frets you want to focus on";
                break;
            case FocusSelectionTool.String:
                FocusInstructionMessage = "Select strings you want to focus on";
                break;
        }
        _telemetryService.TrackProperty("FocusSelectionTool", focusSelectionTool.ToString());
    }
}
