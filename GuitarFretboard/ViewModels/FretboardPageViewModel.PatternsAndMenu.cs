/*
 * Builds and maintains the fretboard page's pattern menu: a flat list in which each group header
 * is followed by its pattern items and, for non-system groups, an add-pattern entry, with one
 * add-group entry placed after the custom groups. For each pattern it works out the fret offsets
 * at which the shape fits the neck in the current key, and from the selectable ones it builds
 * _selectablePatterns, a flat list of pattern locations. Selecting a location applies the shifted
 * shape and stores the choice in settings. Group removal, renaming and drag-and-drop reordering
 * write to the pattern service and then patch PatternMenuItems in place, so the menu's
 * header/item/add-entry layout must hold between calls. The side-menu list, version text, rating
 * and feature-request actions sit alongside.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MenuItem = GuitarFretboard.Models.MenuItem;

namespace GuitarFretboard.ViewModels
{
    internal partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
    {
        private async Task ExecuteOpenPatternGroupContextMenuCommand(PatternGroupHeader item)
        {
            // The chosen label is compared as a string, so any result other than these two labels
            // (for example a dismissed list) does nothing.
            var action = await _dialogsService.ShowActionList<string>(new[] { "Rename", "Remove" });

            if (action == "Remove")
            {
                // The wording changes only so an empty group is not described as holding patterns.
                var confirmationMessage = item.Group.Patterns.Count == 0 ? $"Remove \"{item.Name}\" group?" : $"Remove \"{item.Name}\" group and all patterns inside of it?";

                var shouldRemove = await _dialogsService.ShowConfirmation("Confirmation", confirmationMessage, "YES", "NO", true);

                if (shouldRemove)
                {
                    // Clearing the scope before anything else means the CanBeSelected pass at the
                    // end treats every remaining group as in scope again.
                    if (_settingsService.ScopedPatternGroupId != 0 && item.Group.Id == _settingsService.ScopedPatternGroupId)
                    {
                        _settingsService.ScopedPatternGroupId = 0;
                        item.IsScoped = false;
                    }

                    await _fretboardPatternService.DeleteGroup(item.Group.Id);

                    // Selection state is checked per pattern because the group's models are still
                    // in memory after the group row is deleted.
                    foreach (var pattern in item.Group.Patterns)
                    {
                        if (_settingsService.SelectedFretboardPatternId != 0 && pattern.Id == _settingsService.SelectedFretboardPatternId)
                        {
                            // The deleted pattern is on the neck, so it is cleared and the markers
                            // redrawn; CleanPattern leaves the last-selected id alone, which is
                            // why the next check resets it separately.
                            CleanPattern();
                            UpdateMarkers();
                        }

                        if (_settingsService.LastSelectedFretboardPatternId != 0 && pattern.Id == _settingsService.LastSelectedFretboardPatternId)
                        {
                            _settingsService.LastSelectedFretboardPatternId = 0;
                            _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                        }

                        await _fretboardPatternService.DeletePattern(pattern.Id);
                    }

                    var headerIndex = PatternMenuItems.IndexOf(item);

                    PatternMenuItems.Remove(item);

                    // Deletes the group's remaining rows (its patterns and its add-pattern entry)
                    // by removing at the same index until the next group header or the add-group
                    // entry slides into that slot, or the list ends.
                    while (headerIndex <= PatternMenuItems.Count - 1)
                    {
                        if (PatternMenuItems[headerIndex] is PatternGroupHeader || PatternMenuItems[headerIndex] is AddPatternGroupItem)
                        {
                            break;
                        }
                        else
                        {
                            PatternMenuItems.RemoveAt(headerIndex);
                        }
                    }

                    // Selectability is recomputed for every pattern because the scoped group may
                    // just have been cleared, then the swipe list is rebuilt from the trimmed
                    // menu.
                    UpdatePatternsCanBeSelected(PatternMenuItems);
                    UpdateSelectablePatternList(PatternMenuItems);

                    _telemetryService.TrackAction("PatternGroupRemoved");
                }
            }
            else if (action == "Rename")
            {
                // The validator rejects an empty name inside the popup, so an empty or null result
                // here means the popup was cancelled and nothing is saved.
                var newGroupName = await _dialogsService.ShowEntryPopup("Group name", item.Group.Name, null, "Save", "Cancel", null, new ITextValidator[] { new TextIsNotEmptyValidator { ErrorMessage = "Enter group name" } });

                if (string.IsNullOrEmpty(newGroupName))
                {
                    return;
                }

                item.Group.Name = newGroupName;

                await _fretboardPatternService.UpdateGroup(item.Group);

                // The group model is changed in place, so the header row has to be told to raise
                // its name change for the UI to update.
                item.RaiseNamePropertyChanged();

                _telemetryService.TrackAction("PatternGroupRenamed");
            }
        }

        /// <summary>
        /// Stores the dragged row in _draggedPatternItem because the drop handlers receive only the
        /// target row; a drop with no preceding drag start would pass a null source.
        /// </summary>
        private void ExecutePatternDragStartingCommand(PatternItem item)
        {
            item.IsBeingDragged = true;
            _draggedPatternItem = item;

            _hapticFeedbackService.PerformLongPress();
        }

        /// <summary>
        /// Only the visual drag flag is cleared here; _draggedPatternItem is reset by the drop
        /// handlers.
        /// </summary>
        private void ExecutePatternDropCompletedCommand(PatternItem item)
        {
            item.IsBeingDragged = false;
        }

        private void ExecutePatternDragLeaveCommand(PatternItem item)
        {
            item.IsDraggedOver = false;
        }

        private void ExecutePatternDragOverCommand(PatternItem item)
        {
            item.IsDraggedOver = true;
        }

        private async Task ExecutePatternDropCommand(PatternItem item)
        {
            // The rearranging flag stays set for the whole move, including the database writes
            // that MovePatternItem awaits.
            IsFretboardPatternsRearranging = true;

            item.IsDraggedOver = false;

            await MovePatternItem(PatternMenuItems, _draggedPatternItem, item, item.Group);

            _draggedPatternItem = default;

            IsFretboardPatternsRearranging = false;
        }

        private void ExecuteAddPatternDragLeaveCommand(AddPatternItem item)
        {
            item.IsDraggedOver = false;
        }

        private void ExecuteAddPatternDragOverCommand(AddPatternItem item)
        {
            item.IsDraggedOver = true;
        }

        /// <summary>
        /// Dropping on a group's add-pattern entry moves the pattern to the end of that group,
        /// because the computed index in MovePatternItem lands past its last pattern.
        /// </summary>
        private async Task ExecuteAddPatternDropCommand(AddPatternItem item)
        {
            IsFretboardPatternsRearranging = true;

            item.IsDraggedOver = false;

            await MovePatternItem(PatternMenuItems, _draggedPatternItem, item, item.Group);

            _draggedPatternItem = null;

            IsFretboardPatternsRearranging = false;
        }

        private async Task ExecuteMetronomeCommand()
        {
            // Opens the metronome popup with no navigation parameters.
            await _navigationService.NavigateAsync("MetronomePopup", null);
        }

        private async Task ExecuteScrollArrowCommand()
        {
            await _dialogsService.ShowMessage("Information", "Scroll toolbar horizontally to reveal more icons", "OK", true);
        }

        /// <summary>
        /// Rebuilds the whole pattern menu for the current tuning, scale and key; with no scale
        /// selected (id 0) the menu, the swipe list and the patterns feature are turned off, and
        /// the busy flag is never set.
        /// </summary>
        private async Task LoadPatterns()
        {
            if (_settingsService.SelectedScaleId == 0)
            {
                PatternMenuItems = null;
                CanHavePatterns = false;
                _selectablePatterns = null;
                return;
            }

            CanHavePatterns = true;
            IsPatternMenuBusy = true;

            var groups = await _fretboardPatternService.GetGroups(_tuning.Id, _settingsService.SelectedScaleId);

            if (groups.Any())
            {
                var menuItems = new List<PatternMenuItem>();

                // The list is built inside Task.Run and assigned to PatternMenuItems only after
                // the await, so the bound collection is replaced in one step rather than filled
                // row by row.
                await Task.Run(() =>
                {
                    var isCustomPatternGroupOnTop = _settingsService.IsCustomPatternGroupOnTop;

                    // OrderBy on a bool puts false first: with custom-on-top the key is IsSystem,
                    // so custom groups come first; otherwise the key is inverted and system groups
                    // lead. OrderBy is stable, so the service's order is kept within each kind.
                    foreach (var group in groups.OrderBy(x => isCustomPatternGroupOnTop ? x.IsSystem : !x.IsSystem))
                    {
                        menuItems.Add(new PatternGroupHeader
                        {
                            Group = group,
                            IsScoped = _settingsService.ScopedPatternGroupId == group.Id,
                        });

                        foreach (var pattern in group.Patterns)
                        {
                            // With the pro purchase, the loaded models lose their IsPro flag, so
                            // the IsPro filter in UpdateSelectablePatternList lets them through.
                            if (_purchaseService.IsPro)
                            {
                                pattern.IsPro = false;
                            }

                            var patternItem = new PatternItem
                            {
                                Pattern = pattern,
                                Group = group
                            };

                            patternItem.UpdateName(NotesType);
                            patternItem.UpdateFretsRange();

                            // Locations must be computed before the CanBeSelected check, which
                            // reads LocationOffsets.Any().
                            CalculatePatternLocationsForKey(patternItem, _settingsService.Key.ToOffset());
                            UpdatePatternCanBeSelected(patternItem, _settingsService.Key.ToOffset(), _settingsService.ScopedPatternGroupId);

                            menuItems.Add(patternItem);
                        }

                        // Only custom groups get an add-pattern entry; GetGroupPatterns uses that
                        // entry as the end marker of a group.
                        if (!group.IsSystem)
                        {
                            menuItems.Add(new AddPatternItem
                            {
                                Group = group
                            });
                        }
                    }


                    var addPatternGroupItem = new AddPatternGroupItem();

                    // With at least one custom group, the add-group entry goes right after the
                    // last add-pattern entry, which is the end of the last custom group. With
                    // custom groups on top, that places it between custom and system groups;
                    // otherwise it goes last.
                    if (menuItems.Any(x => x is PatternGroupHeader header && !header.Group.IsSystem))
                    {
                        var lastGroupTrigger = menuItems.FindLastIndex(x => x is AddPatternItem) + 1;

                        if (lastGroupTrigger > menuItems.Count - 1)
                        {
                            menuItems.Add(addPatternGroupItem);
                        }
                        else
                        {
                            menuItems.Insert(lastGroupTrigger, addPatternGroupItem);
                        }
                    }
                    else
                    {
                        menuItems.Add(addPatternGroupItem);
                    }

                    UpdateSelectablePatternList(menuItems);
                });

                PatternMenuItems = new ObservableCollection<PatternMenuItem>(menuItems);
            }
            else
            {
                // No groups at all leaves a menu with only the add-group entry and no swipe list.
                _selectablePatterns = null;

                PatternMenuItems = new ObservableCollection<PatternMenuItem>
                {
                    new AddPatternGroupItem()
                };
            }

            IsPatternMenuBusy = false;
        }

        /// <summary>
        /// Expands each selectable, non-pro pattern into one PatternLocation per entry in
        /// LocationOffsets, made by CreateMany with index i, then groups them by group id. LINQ
        /// GroupBy keeps groups in the order their first pattern appears in the menu.
        /// </summary>
        private void UpdateSelectablePatternList(IEnumerable<PatternMenuItem> menuItems)
        {
            if (_settingsService.IsLocationBaseOrderWhilePatternSwitch)
            {
                // In location-based order, locations inside each group are sorted by Center, so
                // switching walks up the neck within a group instead of following menu order.
                // OrderBy is stable, so equal centers keep menu order.
                _selectablePatterns = menuItems
                    .Where(x => x is PatternItem patternItem && patternItem.CanBeSelected && !patternItem.Pattern.IsPro)
                    .Select(x => (PatternItem)x)
                    .SelectMany(x => IEnumerableExtensions.CreateMany(i => new PatternLocation { PatternItem = x, OffsetIndex = i }, x.LocationOffsets.Count))
                    .GroupBy(x => x.PatternItem.Pattern.GroupId)
                    .SelectMany(x => x.OrderBy(p => p.Center))
                    .ToList();
            }
            else
            {
                _selectablePatterns = menuItems
                    .Where(x => x is PatternItem patternItem && patternItem.CanBeSelected && !patternItem.Pattern.IsPro)
                    .Select(x => (PatternItem)x)
                    .SelectMany(x => IEnumerableExtensions.CreateMany(i => new PatternLocation { PatternItem = x, OffsetIndex = i }, x.LocationOffsets.Count))
                    .GroupBy(x => x.PatternItem.Pattern.GroupId)
                    .SelectMany(x => x)
                    .ToList();
            }
        }

        private void SetFretboardPattern(PatternLocation patternLocation)
        {
            // Stores the choice both as the current selection and as the last selection;
            // CleanPattern later clears only the current one.
            var fretboardPattern = patternLocation.PatternItem.Pattern;

            _settingsService.SelectedFretboardPatternId = fretboardPattern.Id;

            _settingsService.SelectedFretboardPatternLocationOffsetIndex = patternLocation.OffsetIndex;

            _settingsService.LastSelectedFretboardPatternId = fretboardPattern.Id;

            _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = patternLocation.OffsetIndex;

            patternLocation.PatternItem.SelectedLocationOffsetIndex = patternLocation.OffsetIndex;

            // The stored shape is shifted by the chosen entry of LocationOffsets, so OffsetIndex
            // must be within that list, which CalculatePatternLocationsForKey has already filled.
            var pattern = OffsetLocations(fretboardPattern.Locations, patternLocation.PatternItem.LocationOffsets[patternLocation.OffsetIndex]);

            SetPattern(pattern);

            UpdateBarre(pattern, fretboardPattern.IsBarreIndicatorEnabled);

            UpdateMutedStrings(pattern, fretboardPattern.IsMutedStringIndicatorEnabled);

            SetPatternItemSelected(patternLocation.PatternItem);
        }

        /// <summary>
        /// Produces the list of fret shifts at which the pattern's whole span (MaxFret - MinFret)
        /// fits within NumberOfFrets. An empty list makes the pattern unselectable.
        /// </summary>
        private void CalculatePatternLocationsForKey(PatternItem patternItem, NoteOffset key)
        {
            // Key-specific patterns are never transposed or repeated: they have a single zero
            // shift if they fit, or none.
            if (patternItem.Pattern.IsKeySpecific)
            {
                var patternKeySpecificRange = patternItem.MaxFret - patternItem.MinFret;

                if (patternItem.MinFret + patternKeySpecificRange > NumberOfFrets)
                {
                    patternItem.LocationOffsets = new List<int>();
                    return;
                }

                patternItem.LocationOffsets = new List<int> { 0 };

                return;
            }

            var pattern = patternItem.Pattern;
            int baseMinFret = patternItem.MinFret;
            int baseMaxFret = patternItem.MaxFret;
            int baseRange = baseMaxFret - baseMinFret;

            // Moves the shape onto the requested key using the transpose helper; a pattern already
            // in that key keeps shift 0.
            int baseOffset = pattern.Key == key ? 0 : GetFretRangeOffsetToTransposeToKeyWithoutTruncationIfPossible(baseMinFret, baseMaxFret, pattern.Key, key);
            int baseMinFretAfterOffset = baseMinFret + baseOffset;

            // If the transposed shape runs off the neck, it drops to the same key position in the
            // first octave (fret mod 12) before one more fit check.
            if (baseMinFretAfterOffset + baseRange > NumberOfFrets)
            {
                baseMinFretAfterOffset %= 12;
            }

            if (baseMinFretAfterOffset + baseRange > NumberOfFrets)
            {
                patternItem.LocationOffsets = new List<int>();
                return;
            }

            var baseLocationOffsets = new List<int>
            {
                baseMinFretAfterOffset - baseMinFret
            };

            // Walks the octave repeats of the start fret until the cycle returns to it. For
            // example, with 22 frets, MinFret 5 and span 3, the start is 5 (shift 0), then 17 fits
            // (shift 12), and 29 wraps to 5, which ends the loop with offsets [0, 12].
            var currentLocationOffset = GetNextNoteOccuranceOnTheFretboard(baseMinFretAfterOffset);

            while (currentLocationOffset != baseMinFretAfterOffset)
            {
                // Repeats whose span would pass the last fret are skipped, but the walk continues
                // so the wrap back to the start still ends the loop.
                if (currentLocationOffset + baseRange <= NumberOfFrets)
                {
                    baseLocationOffsets.Add(currentLocationOffset - baseMinFret);
                }

                currentLocationOffset = GetNextNoteOccuranceOnTheFretboard(currentLocationOffset);
            }

            patternItem.LocationOffsets = baseLocationOffsets;
        }

        /// <summary>
        /// Returns the same note one octave higher, or, once that passes the last fret, its
        /// position in the lowest octave (fret mod 12). Example: 17 with 22 frets gives 29, which
        /// wraps to 5.
        /// </summary>
        private int GetNextNoteOccuranceOnTheFretboard(int currentFret)
        {
            int nextFret = currentFret + 12;

            if (nextFret > NumberOfFrets)
            {
                return nextFret % 12;
            }
            else
            {
                return nextFret;
            }
        }

        private void SetPatternItemSelected(PatternItem patternItem)
        {
            // Passing null deselects every row, which is how CleanPattern uses it.
            PatternMenuItems.ForEach(x => { if (x is PatternItem item) item.IsSelected = item == patternItem; });
        }

        private void SetPattern(IEnumerable<FretboardLocation> pattern)
        {
            IsPatternSelected = true;

            _currentPattern = pattern;

            // These caches are derived from the current pattern, so they are reset whenever it
            // changes.
            _isCurrentPatternAChordCache = default;
            _swipeUpCurrentPatternNotesCache = default;
            _swipeDownCurrentPatternNotesCache = default;

            // The min and max frets bound the shape and are what the autoscroll request centers
            // on.
            _minPatternFret = pattern.Min(x => x.Fret);
            _maxPatternFret = pattern.Max(x => x.Fret);

            if (_settingsService.AutoscrollToSelectedPattern)
            {
                CenterFretsRangeRequested?.Invoke(_minPatternFret, _maxPatternFret);
            }
        }

        /// <summary>
        /// Clears only the current selection; LastSelectedFretboardPatternId is kept so the
        /// previous choice can still be recalled.
        /// </summary>
        private void CleanPattern()
        {
            SetPatternItemSelected(null);

            IsPatternSelected = false;

            _currentPattern = null;

            _isCurrentPatternAChordCache = default;
            _swipeUpCurrentPatternNotesCache = null;
            _swipeDownCurrentPatternNotesCache = null;

            _settingsService.SelectedFretboardPatternId = 0;
            _settingsService.SelectedFretboardPatternLocationOffsetIndex = 0;

            CleanBarre();

            CleanMutedStrings();
        }

        private void UpdatePatternCanBeSelected(PatternItem patternItem, NoteOffset key, int scopedGroupId)
        {
            // A pattern is selectable only when it is in the scoped group (or no group is scoped),
            // its key matches when it is key-specific, and it fits the neck at least once.
            if (scopedGroupId == 0 || patternItem.Pattern.GroupId == scopedGroupId)
            {
                patternItem.CanBeSelected = (!patternItem.Pattern.IsKeySpecific || patternItem.Pattern.Key == key) && patternItem.LocationOffsets.Any();
            }
            else
            {
                patternItem.CanBeSelected = false;
            }
        }

        /// <summary>
        /// Applies the current key and scope to every pattern row; headers and add entries are
        /// skipped.
        /// </summary>
        private void UpdatePatternsCanBeSelected(IEnumerable<PatternMenuItem> menuItems)
        {
            menuItems.ForEach(x =>
            {
                if (x is PatternItem patternItem)
                {
                    UpdatePatternCanBeSelected(patternItem, _settingsService.Key.ToOffset(), _settingsService.ScopedPatternGroupId);
                }
            });
        }

        private void TrackSystemPatternSelectedIfNeeded(FretboardPattern pattern)
        {
            // Only system patterns are reported, labelled by the tuning, scale and pattern system
            // names.
            if (pattern.IsSystem)
            {
                var value = $"{_tuning.SystemName} / {_selectedScale.SystemName} : {pattern.SystemName}";

                _telemetryService.TrackProperty("SystemPatternSelected", value);
            }
        }

        /// <summary>
        /// Moves a pattern row to just before targetItem, possibly into another group, saves the
        /// new order of the target group, and then mirrors the move in the menu collection.
        /// </summary>
        private async Task MovePatternItem(ObservableCollection<PatternMenuItem> patternMenuItems, PatternItem sourceItem, PatternMenuItem targetItem, FretboardPatternGroup targetGroup)
        {
            var indexToMoveFrom = patternMenuItems.IndexOf(sourceItem);
            var indexToMoveIn = patternMenuItems.IndexOf(targetItem);

            // Dropping a row on itself changes nothing.
            if (indexToMoveFrom == indexToMoveIn)
            {
                return;
            }

            await Task.Run(async () =>
            {
                var sourceGroupId = sourceItem.Group.Id;
                var targetGroupId = targetGroup.Id;
                var isSameGroup = targetGroupId == sourceGroupId;

                // For a cross-group move, the model is moved between the groups' pattern lists and
                // its GroupId updated before the order is saved, so the saved pattern carries the
                // new group.
                if (!isSameGroup)
                {
                    sourceItem.Group.Patterns.Remove(sourceItem.Pattern);

                    sourceItem.Pattern.GroupId = targetGroupId;
                    sourceItem.Group = targetGroup;

                    targetGroup.Patterns.Add(sourceItem.Pattern);
                }

                // The group's patterns are read from the menu, which is not moved yet. In the same
                // group the source still sits at its old place, so it is removed first; in another
                // group it is not among them.
                var groupPatterns = GetGroupPatterns(patternMenuItems, targetGroupId);

                if (isSameGroup)
                {
                    groupPatterns.Remove(sourceItem.Pattern);
                }

                var targetGroupHeader = (PatternGroupHeader)patternMenuItems.First(x => x is PatternGroupHeader header && header.Group.Id == targetGroupId);

                var headerIndex = patternMenuItems.IndexOf(targetGroupHeader);

                // The drop target's position under its group header, counted from 0, less one when
                // the removed source sat before it in the same group. Dropping on the group's
                // AddPatternItem gives a value past the last pattern.
                var patternIndex = indexToMoveIn - headerIndex - 1 - (isSameGroup && indexToMoveFrom < indexToMoveIn ? 1 : 0);

                // Example: header at 3, patterns at 4, 5, 6, add entry at 7. Moving 4 onto 6 gives
                // 6-3-1-1 = 1, so [p5, p6] becomes [p5, p4, p6]. Dropping 4 on the add entry gives
                // 2, which is past the end, so the pattern is appended.
                if (patternIndex > groupPatterns.Count - 1)
                {
                    groupPatterns.Add(sourceItem.Pattern);
                }
                else
                {
                    groupPatterns.Insert(patternIndex, sourceItem.Pattern);
                }

                // Only the target group is renumbered and written; each pattern gets its list
                // position as Order.
                await UpdateAndSavePatternsOrder(groupPatterns);
            });

            // The new group may be outside the scoped group, so selectability is recomputed; a
            // selected pattern that is no longer selectable is taken off the neck.
            UpdatePatternCanBeSelected(sourceItem, _settingsService.Key.ToOffset(), _settingsService.ScopedPatternGroupId);

            if (sourceItem.IsSelected && !sourceItem.CanBeSelected)
            {
                CleanPattern();
                UpdateMarkers();
            }

            // ObservableCollection.Move removes first, so a forward move lands at index - 1, just
            // before the target, matching the model order saved above.
            patternMenuItems.Move(indexToMoveFrom, indexToMoveFrom < indexToMoveIn ? indexToMoveIn - 1 : indexToMoveIn);

            UpdateSelectablePatternList(patternMenuItems);
        }

        /// <summary>
        /// Collects the pattern models between the group's header and the next add-pattern entry.
        /// First throws if no header has that group id.
        /// </summary>
        private List<FretboardPattern> GetGroupPatterns(ObservableCollection<PatternMenuItem> patternMenuItems, int groupId)
        {
            var patterns = new List<FretboardPattern>();

            var targetGroupHeader = (PatternGroupHeader)patternMenuItems.First(x => x is PatternGroupHeader header && header.Group.Id == groupId);

            var headerIndex = patternMenuItems.IndexOf(targetGroupHeader);

            for (var i = headerIndex + 1; i < patternMenuItems.Count; i++)
            {
                if (patternMenuItems[i] is AddPatternItem)
                {
                    break;
                }
                else
                {
                    if (patternMenuItems[i] is PatternItem patternItem)
                    {
                        patterns.Add(patternItem.Pattern);
                    }
                }
            }

            return patterns;
        }

        /// <summary>
        /// Saves one pattern at a time, awaiting each update, so Order values end up as 0, 1, 2 …
        /// in list order.
        /// </summary>
        private async Task UpdateAndSavePatternsOrder(List<FretboardPattern> patterns)
        {
            var order = 0;

            foreach (var pattern in patterns)
            {
                pattern.Order = order;
                order++;

                await _fretboardPatternService.UpdatePattern(pattern);
            }
        }

        private void RefreshFretboard()
        {
            // Raises the refresh event only when something has subscribed.
            FretboardRefreshRequested?.Invoke();
        }

        private void InitializeMenuItems()
        {
            // Each entry pairs a MenuAction with its label and icon; two entries share the palette
            // icon.
            MenuItems = new List<MenuItem>
            {
                new MenuItem { Action = MenuAction.Trainer, Name = "Trainer", Icon = ImageResources.Dumbell  },
                new MenuItem { Action = MenuAction.Tuning, Name = "Tuning", Icon = ImageResources.Tuning  },
                new MenuItem { Action = MenuAction.ScalePalette, Name = "Scale palette", Icon = ImageResources.Palette  },
                new MenuItem { Action = MenuAction.FretboardStyle, Name = "Fretboard style", Icon = ImageResources.Palette  },
                new MenuItem { Action = MenuAction.Settings, Name = "Settings", Icon = ImageResources.Settings  },
                new MenuItem { Action = MenuAction.ReportBug, Name = "Report a bug", Icon = ImageResources.Bug  },
                new MenuItem { Action = MenuAction.RequestFeature, Name = "Request a feature", Icon = ImageResources.LightBulb  },
                new MenuItem { Action = MenuAction.RateApp, Name = "Rate app", Icon = ImageResources.Star  },
            };
        }

        private void InitializeAppVersion()
        {
            // Shows the version and build, as in "1.2 (34)"; RequestFeature puts this text in the
            // email body, so it needs to be set first.
            AppVersion = $"{AppInfo.VersionString} ({AppInfo.BuildString})";
        }

        private async Task RateApp()
        {
            // The rating action is tracked before the attempt, so failed attempts are counted as
            // well.
            _telemetryService.TrackAction("RateApp");

            try
            {
                // Any exception from opening the store page is logged and answered with a message,
                // so none escapes this method.
                _rateService.RateOnAppStore();
            }
            catch (Exception e)
            {
                _telemetryService.TrackError(e);

                await _dialogsService.ShowMessage("Error", "Unfortunately due to an error, app can't open App Store page to rate the app. You may try to go to App Store yourself to rate the app. App reviews and ratings help the app to improve.", "OK", true);
            }
        }

        private async Task RequestFeature()
        {
            var cancel = await _dialogsService.ShowFullscreenConfirmation("Report a feature", "App will open your default Email app with the email prefilled so that you could send the details of the feature you would like to see in the app.\n\nPlease describe as precisely as possible the feature you want to request in the email. \n\nI will respond as soon as possible to discuss it.", "Cancel", "Continue", false);

            // A true result returns before tracking or sending anything.
            if (cancel)
            {
                return;
            }

            _telemetryService.TrackAction("RequestFeature");

            try
            {
                // The body starts with the platform and AppVersion so reports can be matched to
                // the build.
                await _emailService.SendEmail("FEATURE title here", $"{DeviceInfo.Platform} {AppVersion}\nFeature description here", new[] { "support@app-developer.example" });
            }
            catch (FeatureNotSupportedException e)
            {
                _telemetryService.TrackError(e);

                await _dialogsService.ShowMessage("Not supported", "Unfortunately app can't open email app. But you can send your request directly to support@app-developer.example", "OK", true);
            }
        }
    }
}
