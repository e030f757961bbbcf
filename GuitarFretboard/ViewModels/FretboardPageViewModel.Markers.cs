/*
 * Works out how every note marker on the fretboard looks and then refreshes the board. A marker's
 * look covers its visibility, colors, text, border, chord badge and pattern blending, and it comes
 * from the selected intervals, focus set, current pattern, highlighted chord and settings. Helper
 * methods choose the marker text and background shape. Others turn a set of locations into
 * muted-string crosses, a barre bar or overlay visibility. ApplyHighlightedChord,
 * ClearHighlightedChord and SetOverriddenIntervalsColors only fill the fields that UpdateMarkers
 * reads, so their effect shows on the next UpdateMarkers call.
 */
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Windows.Input;
using System;
using System.Collections.Generic;
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.Extensions;
using System.Linq;
using GuitarFretboard.Pages;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Resources;

namespace GuitarFretboard.ViewModels
{
    internal partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
    {
        /// <summary>
        /// Restyles each marker in Markers in place and calls RefreshFretboard once after the loop.
        /// For a marker that ends up hidden, only IsVisible is written, and its other styling keeps
        /// its previous values.
        /// </summary>
        void UpdateMarkers()
        {
            foreach (var marker in Markers)
            {
                // _fretboardNotes is indexed by string and then fret, so every marker's String and
                // Fret must fall inside it.
                var noteInfo = _fretboardNotes[marker.String][marker.Fret];
                // A null FocusedFretLocations means there is no focus filter. Otherwise the
                // location must be in the focus set unless IsFocusing or IsAddingPattern is set.
                // Example: with focus set {string 0, fret 5}, a marker at string 1, fret 5 with a
                // selected interval stays hidden unless one of those modes is on.
                var isVisible = _selectedIntervals.Contains(noteInfo.Interval) && (_settingsService.FocusedFretLocations is null || IsFocusing || IsAddingPattern || _settingsService.FocusedFretLocations.Any(x => x.Fret == noteInfo.Fret && x.String == noteInfo.String));

                // When a pattern is shown and outside notes are off, pattern membership replaces
                // the earlier result completely. Interval selection and focus are then no longer
                // checked, so a pattern note is visible even if its interval is unselected.
                if (_currentPattern != null && !IsAddingPattern && !_settingsService.ShowPatternOutsideNotes)
                {
                    isVisible = marker.Fret >= _minPatternFret && marker.Fret <= _maxPatternFret && _currentPattern.Any(x => x.Fret == marker.Fret && x.String == marker.String);
                }

                // The assignment inside the condition stores isVisible || IsGhostNotesVisible on
                // the marker, and that same value decides whether any styling runs. Ghost mode
                // therefore styles markers that failed the rules above.
                if (marker.IsVisible = isVisible || IsGhostNotesVisible)
                {
                    // Ghost-only markers get palette text colors and a text background but keep
                    // their previous Color. IsFillVisible is set to false for them further down.
                    if (IsGhostNotesVisible && !isVisible)
                    {
                        marker.TextColor = _fretboardPalette.TextColor;
                        marker.IsTextBackground = true;
                        marker.TextBackgroundColor = _fretboardPalette.TextBackgroundColor;
                    }
                    else
                    {
                        marker.IsTextBackground = false;
                        marker.Color = _selectedScalePalette.GetColor(noteInfo.Interval);
                        marker.TextColor = _selectedScalePalette.GetTextColor(noteInfo.Interval);
                    }
                    // _overriddenIntervalColors comes from SetOverriddenIntervalsColors, and a
                    // null field means no overrides at all. Overrides also apply to ghost markers.
                    var overridenIntervalColor = _overriddenIntervalColors?.FirstOrDefault(x => x.Interval == noteInfo.Interval);
                    if (overridenIntervalColor == null)
                    {
                        marker.Background = GetMarkerBackgroundType(NoteMarkerType, false);
                    }
                    else
                    {
                        if (_settingsService.OverrideNoteTextColorWhenTriad)
                        {
                            marker.TextColor = _settingsService.OverrideNoteTextColorWhenTriadColor;
                        }
                        // Several matching chord colors give a pie background with the list as its
                        // slices, and then Color keeps the palette value set above. A single color
                        // replaces Color with a plain background.
                        if (overridenIntervalColor.Colors.Count > 1)
                        {
                            marker.Background = GetMarkerBackgroundType(NoteMarkerType, true);
                            marker.PieColors = overridenIntervalColor.Colors;
                        }
                        else
                        {
                            marker.Background = GetMarkerBackgroundType(NoteMarkerType, false);
                            marker.Color = overridenIntervalColor.Colors.First();
                        }
                    }
                    marker.Text = GetMarkerText(NoteMarkerType, noteInfo);
                    // Ghost-only markers show text but no fill, because this uses isVisible and
                    // not the combined value stored in IsVisible.
                    marker.IsFillVisible = isVisible;
                    // BaseInterval is the chord tone measured from the key, as built in
                    // GetRelativeIntervals, so this finds whether the note belongs to the
                    // highlighted chord. It stays null when no chord is highlighted.
                    var highlightedRelativeInterval = _highlightedRelativeIntervals?.FirstOrDefault(x => x.BaseInterval == noteInfo.Interval);
                    var shouldHideChordHightlight = false;
                    // This repeats the pattern-membership test from above under a separate
                    // setting, so chord borders and badges can be hidden outside the pattern while
                    // the markers themselves remain.
                    if (_currentPattern != null && !IsAddingPattern && !_settingsService.ShowPatternOutsideOverlaidChordBadges)
                    {
                        shouldHideChordHightlight = !(marker.Fret >= _minPatternFret && marker.Fret <= _maxPatternFret && _currentPattern.Any(x => x.Fret == marker.Fret && x.String == marker.String));
                    }
                    // A border needs a truly visible marker plus either an interval in
                    // HighlightedIntervals or, with chord-note highlighting on, membership in the
                    // highlighted chord.
                    marker.IsBorderVisible = isVisible && !shouldHideChordHightlight && (_settingsService.HighlightedIntervals.Any(x => x == noteInfo.Interval) || (_settingsService.IsHighlightChordNote && highlightedRelativeInterval is not null));
                    if (marker.IsBorderVisible)
                    {
                        marker.BorderColor = _settingsService.HighlightedIntervalsColor;
                        // The custom chord color applies only to chord notes. Intervals
                        // highlighted only through HighlightedIntervals keep the general color.
                        if (highlightedRelativeInterval is not null && _settingsService.IsCustomChordNoteHighlightColor)
                        {
                            marker.BorderColor = _settingsService.CustomChordNoteHighlightColor;
                        }
                    }
                    marker.IsBadgeVisible = isVisible && highlightedRelativeInterval is not null && !shouldHideChordHightlight;
                    if (marker.IsBadgeVisible)
                    {
                        marker.IsBadgeBorderVisible = _settingsService.IsChordhighlightBadgeBorderEnabled;
                        if (marker.IsBadgeBorderVisible)
                        {
                            marker.BadgeBorderColor = _settingsService.IsCustomChordHighlightBadgeBorderColor ? _settingsService.CustomChordHighlightBadgeBorderColor : _settingsService.HighlightedIntervalsColor;
                        }
                        // RelativeInterval is the tone's interval from the chord root, so the
                        // badge names its role in the chord rather than in the key. The name is
                        // mapped through the list built in ApplyHighlightedChord, and NoText
                        // markers get a null badge text.
                        marker.BadgeText = highlightedRelativeInterval is not null && NoteMarkerType != NoteMarkerType.NoText ? highlightedRelativeInterval.RelativeInterval.MapToString(_highlightedChordIntervalsMap) : null;
                        marker.BadgeBackground = _settingsService.ChordHighlightNoteBadgeShape;
                        marker.BadgeHorizontalPosition = _settingsService.ChordHighlightBadgeHorizontalPosition;
                        marker.BadgeVerticalPosition = _settingsService.ChordHighlightBadgeVerticalPosition;
                        // The default badge colors copy the marker's TextColor and Color as they
                        // stand after the palette and override steps above, so this must stay
                        // after them.
                        marker.BadgeTextColor = _settingsService.IsCustomChordHighlightBadgeTextColor ? _settingsService.CustomChordHighlightBadgeTextColor : marker.TextColor;
                        marker.BadgeBackgroundColor = _settingsService.IsCustomChordHighlightBadgeBackgroundColor ? _settingsService.CustomChordHighlightBadgeBackgroundColor : marker.Color;
                    }
                    // Markers inside the pattern, or any marker when no pattern is applied, get
                    // null blending. Only pattern-outside markers receive the blend setting, and
                    // the same value is used for both marker and badge.
                    if (_currentPattern is not null && !IsAddingPattern)
                    {
                        if (marker.Fret >= _minPatternFret && marker.Fret <= _maxPatternFret && _currentPattern.Any(x => x.Fret == marker.Fret && x.String == marker.String))
                        {
                            marker.BlendWithBoardColor = null;
                            marker.BadgeBlendWithBoardColorOpacity = null;
                        }
                        else
                        {
                            marker.BlendWithBoardColor = _settingsService.OutsidePatternMarkerBlendWithFretboardColor;
                            marker.BadgeBlendWithBoardColorOpacity = _settingsService.OutsidePatternMarkerBlendWithFretboardColor;
                        }
                    }
                    else
                    {
                        // Clearing here keeps blending from a previous pattern from lingering once
                        // the pattern is removed or being edited.
                        marker.BlendWithBoardColor = null;
                        marker.BadgeBlendWithBoardColorOpacity = null;
                    }
                }
            }

            RefreshFretboard();
        }

        /// <summary>
        /// Builds the label from _notesMap and _intervalsMap. NoteAndInterval puts the interval
        /// first with a single space before the note, and any enum value not listed throws.
        /// </summary>
        private string GetMarkerText(NoteMarkerType noteMarkerType, FretboardNoteWithInterval noteInfo)
        {
            switch (noteMarkerType)
            {
                case NoteMarkerType.Note:
                    return noteInfo.Note.MapToString(_notesMap);
                case NoteMarkerType.Interval:
                    return noteInfo.Interval.MapToString(_intervalsMap);
                case NoteMarkerType.NoteAndInterval:
                    return $"{noteInfo.Interval.MapToString(_intervalsMap)} {noteInfo.Note.MapToString(_notesMap)}";
                case NoteMarkerType.NoText:
                    return string.Empty;
                default:
                    throw new ArgumentException("No such marker type");
            }
        }

        /// <summary>
        /// Picks the shape family from NoteMarkerCircle (circle family or square family) and the
        /// solid or pie variant from pie. NoteAndInterval gets the wider capsule or rectangle
        /// variants. Example: circle off, pie true, NoteAndInterval gives RectanglePie.
        /// </summary>
        private MarkerBackgroundType GetMarkerBackgroundType(NoteMarkerType noteMarkerType, bool pie)
        {
            if (_settingsService.NoteMarkerCircle)
            {
                if (pie)
                {
                    switch (noteMarkerType)
                    {
                        case NoteMarkerType.Note:
                            return MarkerBackgroundType.Pie;
                        case NoteMarkerType.Interval:
                            return MarkerBackgroundType.Pie;
                        case NoteMarkerType.NoteAndInterval:
                            return MarkerBackgroundType.CapsulePie;
                        case NoteMarkerType.NoText:
                            return MarkerBackgroundType.Pie;
                    }
                }
                else
                {
                    switch (noteMarkerType)
                    {
                        case NoteMarkerType.Note:
                            return MarkerBackgroundType.Circle;
                        case NoteMarkerType.Interval:
                            return MarkerBackgroundType.Circle;
                        case NoteMarkerType.NoteAndInterval:
                            return MarkerBackgroundType.Capsule;
                        case NoteMarkerType.NoText:
                            return MarkerBackgroundType.Circle;
                    }
                }
            }
            else
            {
                if (pie)
                {
                    switch (noteMarkerType)
                    {
                        case NoteMarkerType.Note:
                            return MarkerBackgroundType.SquarePie;
                        case NoteMarkerType.Interval:
                            return MarkerBackgroundType.SquarePie;
                        case NoteMarkerType.NoteAndInterval:
                            return MarkerBackgroundType.RectanglePie;
                        case NoteMarkerType.NoText:
                            return MarkerBackgroundType.SquarePie;
                    }
                }
                else
                {
                    switch (noteMarkerType)
                    {
                        case NoteMarkerType.Note:
                            return MarkerBackgroundType.Square;
                        case NoteMarkerType.Interval:
                            return MarkerBackgroundType.Square;
                        case NoteMarkerType.NoteAndInterval:
                            return MarkerBackgroundType.Rectangle;
                        case NoteMarkerType.NoText:
                            return MarkerBackgroundType.Square;
                    }
                }
            }

            // Reached only for a NoteMarkerType value that none of the four switches covers.
            throw new ArgumentException("No such marker type");
        }

        private void ApplyFretboardLocationOverlaysVisibility(bool isVisible)
        {
            FretLocationOverlays.ForEach(x => x.IsVisible = isVisible);
        }
        /// <summary>
        /// An overlay stays visible at every location not in the focus set and is hidden where the
        /// location is focused. The sequence is enumerated once for each overlay.
        /// </summary>
        private void ApplyFretboardLocationOverlaysVisibilty(IEnumerable<FretboardLocation> focusedFretboardLocations)
        {
            FretLocationOverlays.ForEach(x => x.IsVisible = !focusedFretboardLocations.Any(f => f.Fret == x.Fret && f.String == x.String));
        }
        /// <summary>
        /// Muted-string marks need both the pattern's own flag and the global setting. If either is
        /// off, every string's marks are cleared.
        /// </summary>
        private void UpdateMutedStrings(IEnumerable<FretboardLocation> locations, bool patternIsMutedStringIndicatorEnabled)
        {
            if (patternIsMutedStringIndicatorEnabled && _settingsService.IsMutedStringIndicatorEnabled)
            {
                ApplyMutedStrings(locations);
            }
            else
            {
                CleanMutedStrings();
            }
        }

        /// <summary>
        /// A string with no location in the set gets a cross and a dashed line, with the loop index
        /// compared to FretboardLocation.String. Example: on six strings with locations only on
        /// strings 1 to 5, only string 0 is marked. An empty set marks every string.
        /// </summary>
        private void ApplyMutedStrings(IEnumerable<FretboardLocation> locations)
        {
            for (int i = 0; i < FretboardStrings.Count; i++)
            {
                var fretboardString = FretboardStrings[i];
                fretboardString.IsMutedCrossVisible = !locations.Any(x => x.String == i);
                fretboardString.IsDashed = fretboardString.IsMutedCrossVisible;
            }
        }

        private void CleanMutedStrings()
        {
            foreach (var fretboardString in FretboardStrings)
            {
                fretboardString.IsMutedCrossVisible = false;
                fretboardString.IsDashed = false;
            }
        }

        /// <summary>
        /// The barre needs both the pattern's flag and the global setting, just like the muted
        /// strings.
        /// </summary>
        private void UpdateBarre(IEnumerable<FretboardLocation> locations, bool patternIsBarreIndicatorEnabled)
        {
            if (patternIsBarreIndicatorEnabled && _settingsService.IsBarreIndicatorEnabled)
            {
                ApplyBarre(locations);
            }
            else
            {
                CleanBarre();
            }
        }

        /// <summary>
        /// Only the first element of Bars is used, so Bars must hold at least one bar or First
        /// throws. Example: locations (string 0, fret 3), (string 4, fret 3), (string 2, fret 5)
        /// give minFret 3 with two strings, so the bar sits on fret 3 and spans strings 0 to 4.
        /// </summary>
        private void ApplyBarre(IEnumerable<FretboardLocation> locations)
        {
            var bar = Bars.First();
            if (locations.Any())
            {
                var minFret = locations.Min(x => x.Fret);
                var minFretStrings = locations.Where(x => x.Fret == minFret);
                // The bar shows only when two or more locations share the lowest fret. When it is
                // hidden, its earlier Fret and string range are left unchanged.
                bar.IsVisible = minFretStrings.Count() > 1;
                if (bar.IsVisible)
                {
                    bar.Fret = minFret;
                    bar.StartString = minFretStrings.Min(x => x.String);
                    bar.EndString = minFretStrings.Max(x => x.String);
                }
            }
            else
            {
                bar.IsVisible = false;
            }
        }

        private void CleanBarre()
        {
            Bars.First().IsVisible = false;
        }

        /// <summary>
        /// With these fields null, UpdateMarkers finds no relative interval for any note, so chord
        /// badges and chord-note borders disappear on its next run.
        /// </summary>
        private void ClearHighlightedChord()
        {
            HighlightedChordName = null;
            _highlightedRelativeIntervals = null;
            _highlightedChord = null;
            _highlightedChordIntervalsMap = null;
        }

        private void ApplyHighlightedChord(IntervalOffset parentInterval, ScaleInfo chord)
        {
            // The integer value of parentInterval indexes the note sequence built from the key,
            // which gives the chord's root note.
            var rootNote = _settingsService.Key.ToOffset().BuildOctaveStartingFrom().ElementAt((int)parentInterval);

            HighlightedChordName = rootNote.MapToString(_notesMap) + " " + chord.Name;
            _highlightedRelativeIntervals = GetRelativeIntervals(parentInterval, chord.IntervalOffsets);
            _highlightedChord = chord;
            // The names for the badge come either from intervals corrected for this chord's
            // spelling or from the static interval list in settings. Each one is converted through
            // IntervalsType.GetNameForInterval.
            _highlightedChordIntervalsMap = (_settingsService.IsCorrectIntervalsEnharmonics ? GetCorrectIntervalsMap(_highlightedChord.Intervals) : _settingsService.StaticIntervals).Select(x => IntervalsType.GetNameForInterval(x)).ToList();
        }

        private void ApplyZoom()
        {
            // The zoom depends only on how many strings the current tuning has.
            Zoom = _settingsService.GetZoomForNumberOfStrings(_tuning.StringNotes.Count());
        }

        /// <summary>
        /// Shifts each chord interval by the parent interval modulo 12 to place it relative to the
        /// key, and keeps the unshifted value as RelativeInterval. Example: parent 7 and chord tone
        /// 4 give BaseInterval (4+7)%12 = 11. ToList keeps the repeated FirstOrDefault lookups in
        /// UpdateMarkers from re-running the Select.
        /// </summary>
        private IEnumerable<RelativeIntervals> GetRelativeIntervals(IntervalOffset parentInterval, IEnumerable<IntervalOffset> intervals)
        {
            return intervals.Select(x => new RelativeIntervals()
            {
                BaseInterval = (IntervalOffset)(((int)x + (int)parentInterval) % 12),
                RelativeInterval = x
            }).ToList();
        }

        // override colors per interval
        private void SetOverriddenIntervalsColors(IEnumerable<IntervalOffset> allIntervals)
        {
            // There are eight fixed three-note shapes and three custom shapes read from settings.
            // The custom ones may come back empty.
            List<SupportedChord> supportedChords = new()
                    {
                        new SupportedChord()
                        {
                            // SystemName is the key used to read each chord's override flag and
                            // color from settings.
                            SystemName="MAJOR",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.Third,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="MINOR",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.FlatThird,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="DIMINISHED",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.FlatThird,IntervalOffset.Tritone]
                        },
                        new SupportedChord()
                        {
                            SystemName="AUGMENTED",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.Third,IntervalOffset.FlatSixth]
                        },
                        new SupportedChord()
                        {
                            SystemName="SUS2",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.Second,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="SUS4",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.PerfectFourth,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="LYDIAN",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.Tritone,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="PHRYGIAN",
                            Intervals=[IntervalOffset.Unison,IntervalOffset.FlatSecond,IntervalOffset.PerfectFifth]
                        },
                        new SupportedChord()
                        {
                            SystemName="CUSTOM1",
                            Intervals=_settingsService.GetOverrideNoteColorChordIntervals("CUSTOM1").Select(x=>x.ToOffset()).ToList()
                        },
                        new SupportedChord()
                        {
                            SystemName="CUSTOM2",
                            Intervals=_settingsService.GetOverrideNoteColorChordIntervals("CUSTOM2").Select(x=>x.ToOffset()).ToList()
                        },
                        new SupportedChord()
                        {
                            SystemName="CUSTOM3",
                            Intervals=_settingsService.GetOverrideNoteColorChordIntervals("CUSTOM3").Select(x=>x.ToOffset()).ToList()
                        }
                    };

            supportedChords.ForEach(x =>
            {
                x.ShouldOverride = _settingsService.ShouldOverrideNoteColorWhenChord(x.SystemName);
                x.Color = _settingsService.GetOverrideNoteColorWhenChord(x.SystemName);
            });

            // One entry is made per interval, in the same order as allIntervals, and each starts
            // with an empty color list.
            var intervalsColors = allIntervals.Select(x => new IntervalColors() { Interval = x, Colors = new() })
                .ToList();

            // Index i of notes is paired with index i of intervalsColors, so the loop assumes
            // GetIntervalNotes yields one note per interval in the same order. The intervals are
            // spelled from C only to get concrete notes.
            var notes = NoteEnumExtensions.GetIntervalNotes(NoteOffset.C, allIntervals).ToList();
            for (int i = 0; i < intervalsColors.Count; i++)
            {
                var intervalColor = intervalsColors[i];
                var note = notes[i];
                // These are the intervals that this note forms with the scale's notes, and they
                // are what each chord shape is tested against.
                var intervals = note.GetNoteIntervalsRelatedToRoot(notes);

                foreach (var supportedChord in supportedChords)
                {
                    // Skipping empty shapes matters because All on an empty list is true, which
                    // would add that chord's color to every interval.
                    if (supportedChord.ShouldOverride && supportedChord.Intervals.Any())
                    {
                        // A chord fits when every one of its intervals is present. Each fitting
                        // chord adds its color, so two enabled fits on one note lead to a pie
                        // marker.
                        if (supportedChord.Intervals.All(x => intervals.Contains(x)))
                        {
                            intervalColor.Colors.Add(supportedChord.Color);
                        }
                    }
                }
            }

            // Only intervals with at least one color are kept. After this call the field is never
            // null, though it may be empty.
            _overriddenIntervalColors = intervalsColors.Where(x => x.Colors.Any()).ToList();
        }

        private void SetIsHighlightedIntervals()
        {
            // Highlighting counts as active when any interval is highlighted in settings or at
            // least one override color exists.
            IsHighlightedIntervals = _settingsService.HighlightedIntervals.Any() || (_overriddenIntervalColors != null && _overriddenIntervalColors.Any());
        }
    }
}
