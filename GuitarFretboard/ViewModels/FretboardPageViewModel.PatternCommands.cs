/*
 * Handles the fretboard page's pattern menu commands: selecting a pattern, the
 * rename/edit/clone/remove context menu, adding groups and patterns, accepting or cancelling a
 * pattern being drawn, scoping to a group, and unselecting. The handlers share state through
 * _settingsService (SelectedFretboardPatternId, LastSelectedFretboardPatternId and its offset
 * index, ScopedPatternGroupId, Key), the PatternMenuItems list, the _selectablePatterns list,
 * _patternToAdd and IsAddingPattern. When the scope changes, UpdatePatternsCanBeSelected and
 * UpdateSelectablePatternList run before anything is looked up in _selectablePatterns. Most
 * handlers end with UpdateMarkers so the fretboard shows the new state. Adding and editing are two
 * steps: a command sets _patternToAdd and IsAddingPattern, and ExecuteAcceptPatternCommand later
 * passes the drawn notes to a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Maui;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui.Graphics;
using Application = Microsoft.Maui.Controls.Application;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace GuitarFretboard.ViewModels
{
    internal partial class FretboardPageViewModel : BaseViewModel, IAppLifecycleAware
    {
        /// <summary>
        /// Runs a chain of gates that can each stop selection: pro lock, no fitting position, key
        /// mismatch the user won't resolve. It then widens or moves the group scope if needed, and
        /// finally shows the pattern. Tapping a pattern that is already selected moves it to its
        /// next position on the neck instead of reselecting it.
        /// </summary>
        private async Task ExecuteSelectPatternCommand(PatternItem item)
        {
            // Pro patterns open the upgrade popup and are never shown. The screen-name parameter
            // tells the popup which action led there.
            if (item.Pattern.IsPro)
            {
                await _navigationService.NavigateAsync(
                    "UpgradePopup",
                    new NavigationParameters
                    {
                        { "message", "This pattern is not available in the free version of the app. Please upgrade " +
                                     "to get access to all patterns and to be able to add unlimited number of custom patterns"},
                        { NavigatedFromScreenName, $"{ScreenName} SelectPattern" }

                    }
                );
                return;
            }


            // An empty LocationOffsets means no shift of this pattern stays within the fretboard
            // for the current key, so there is no position to show.
            if (item.LocationOffsets.Any() == false)
            {
                await _dialogsService.ShowMessage("Can't select", "This pattern in this key doesn't have any places where it would fit without going outside the fretboard.\n\nTo select you can try either to change the key (transposed pattern into a different key may fit) or change the number of frets in the settings or edit the pattern (if custom)");
                return;
            }


            // A key-specific pattern stores its own key as an offset, and it can only be shown
            // when the current key has that same offset.
            if ((item.Pattern.IsKeySpecific) && (_settingsService.Key.ToOffset() != item.Pattern.Key))
            {
                // The list contains the pattern's key and its enharmonic spellings, so it has one
                // entry or, for a note with two names, two. A third entry is treated as impossible
                // and throws.
                IEnumerable<NoteWithEnharmonic> keysToSwitchTo = item.Pattern.Key.ToNoteWithEnharmonic().ListEnharmonicEquivalentsIncludingSourceNote();
                
                if (keysToSwitchTo.Count() > 2) throw new Exception("Can't be 3 enharmonic equivalents");

                // With two spellings the user picks which name to switch the key to; both give the
                // same offset, so either satisfies the check above.
                if (keysToSwitchTo.Count() == 2)
                {
                    var key1 = keysToSwitchTo.First();
                    var key2 = keysToSwitchTo.Last();

                    var key1Name = key1.GetNameForNote(NotesType);
                    var key2Name = key2.GetNameForNote(NotesType);

                    var result = await _dialogsService.ShowConfirmationWithTwoOptions("Confirmation",
                                                                                        $"This pattern is Key specific. It requires the key/root note to be {key1Name} or {key2Name} to select it." +
                                                                                        $"\n\nDo you wanna switch the Key to {key1Name} or {key2Name} ?",
                                                                                        key1Name, key2Name, "NO");

                    // Decline stops selection. Accept1 and Accept2 map to the first and second
                    // spelling, and any other result throws.
                    if (result == ConfirmationResult.Decline) return;
                    else if (result == ConfirmationResult.Accept1)
                        await SelectKey(key1);
                    else if (result == ConfirmationResult.Accept2)
                        await SelectKey(key2);
                    else
                        throw new NotSupportedException("Such confirmation result isn't supported");
                }
                else
                {
                    // Only one spelling exists, so a plain yes/no confirmation is enough.
                    var keyToSwitchTo = keysToSwitchTo.First();
                    var noteToSwitchTo = keyToSwitchTo.GetNameForNote(NotesType);

                    var confirmationResult = await _dialogsService.ShowConfirmation("Confirmation",
                                                                                    $"This pattern is Key specific. It requires the key/root note to be {noteToSwitchTo} to select it." +
                                                                                    $"\n\nDo you wanna switch the Key to {noteToSwitchTo}?", "YES", "NO");
                    if (confirmationResult)
                    {
                        await SelectKey(keyToSwitchTo);
                    }
                    else
                    {
                        return; //User rejected Key switch
                    }
                }
            }

           
            // A zero scope id means no group is scoped. If a different group is scoped, the scope
            // moves to the pattern's group so the pattern becomes selectable. First throws if the
            // menu has no header for that group.
            if ((_settingsService.ScopedPatternGroupId != 0) && (item.Pattern.GroupId != _settingsService.ScopedPatternGroupId))
            {
                PatternGroupHeader groupToScopeTo = (PatternGroupHeader)PatternMenuItems.First(x => (x is PatternGroupHeader header) && (header.Group.Id == item.Pattern.GroupId));

                _settingsService.ScopedPatternGroupId = groupToScopeTo.Group.Id;
                // Both lists are refreshed before the _selectablePatterns lookup below, so that
                // lookup sees entries for the newly scoped group.
                UpdatePatternsCanBeSelected(PatternMenuItems);
                UpdateSelectablePatternList(PatternMenuItems);

                // Only the header of the new group is flagged as scoped; every other header is
                // cleared.
                PatternMenuItems.ForEach(x =>
                {
                    if (x is PatternGroupHeader h) h.IsScoped = (h.Group.Id == groupToScopeTo.Group.Id);
                });
            }


            // Both branches look up the entry in _selectablePatterns that pairs this item with a
            // position index; First throws if that pair is absent.
            if (item.IsSelected == false)
            {
                //Select a pattern the way it was created
                var selectablePattern = _selectablePatterns.First(x => (x.PatternItem == item) && (x.OffsetIndex == 0));

                SetFretboardPattern(selectablePattern);
                TrackSystemPatternSelectedIfNeeded(selectablePattern.PatternItem.Pattern);
            }
            else
            {
                //Select another offset for a pattern
                int offsetIndex = (item.SelectedLocationOffsetIndex + 1) % item.LocationOffsets.Count;

                // The next position wraps around: with 3 offsets and index 2 selected, (2 + 1) % 3
                // = 0 picks the first position again.
                var selectablePattern = _selectablePatterns.First(x => (x.PatternItem == item) && (x.OffsetIndex == offsetIndex));

                SetFretboardPattern(selectablePattern);
                TrackSystemPatternSelectedIfNeeded(selectablePattern.PatternItem.Pattern);
            }

            // Markers are redrawn once after the key, scope and pattern have all been updated.
            UpdateMarkers();
            _telemetryService.TrackAction("PatternSelectedFromMenu");
        }

        /// <summary>
        /// Custom pro patterns (IsPro and not system) get no menu, and the method returns at once.
        /// Any action string other than the four listed, such as a dismissed list, matches no
        /// branch and does nothing.
        /// </summary>
        private async Task ExecuteOpenPatternContextMenuCommand(PatternItem item)
        {
            if ((item.Pattern.IsPro == true) && (item.Pattern.IsSystem == false)) return;
                        
            string action = await _dialogsService.ShowActionList(new List<string>() { "Rename", "Edit", "Clone", "Remove" });

            if (action == "Remove")
            {
                // Removal is confirmed first; "NO" leaves everything unchanged.
                var confirmationResult = await _dialogsService.ShowConfirmation("Confirmation", "Remove \"" + item.Name + "\" pattern?", "YES", "NO");
                if (confirmationResult == false) return;

                // If the removed pattern is the one on the fretboard, the fretboard is cleared
                // before the pattern is deleted.
                if (_settingsService.SelectedFretboardPatternId == item.Pattern.Id)
                {
                    CleanPattern();
                    UpdateMarkers();
                }
                // The last-selected record is reset to zero so a later restore doesn't point at a
                // deleted pattern.
                if (_settingsService.LastSelectedFretboardPatternId == item.Pattern.Id)
                {
                    _settingsService.LastSelectedFretboardPatternId = 0;
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                }

                // The pattern is deleted from storage first, then removed from the menu; the
                // selectable list is rebuilt from the updated menu.
                await _fretboardPatternService.DeletePattern(item.Pattern.Id);

                PatternMenuItems.Remove(item);
                UpdateSelectablePatternList(PatternMenuItems);
                _telemetryService.TrackAction("PatternRemoved");
            }
            else if ((action == "Edit") || (action == "Clone"))
            {

                if (action == "Clone")
                {
                    //Check if the patter limit is reached
                    if (_purchaseService.IsPro == false)
                    {
                        // Custom patterns are counted across the whole menu, not only this group.
                        // The free limit of 3 therefore applies to all groups shown together.
                        int patternsCount = PatternMenuItems.Count(x => (x is PatternItem p) && (p.Pattern.IsSystem == false));
                        if (patternsCount >= 3)
                        {


                            await _navigationService.NavigateAsync(
                                "UpgradePopup",
                                new NavigationParameters
                                {
                                    { "message", "Only 3 custom patterns can be added per tuning/scale combo in the free version of the app. " +
                                                 "Please upgrade to be able to create unlimited number of custom patterns and unlock all pro patterns"},
                                    { NavigatedFromScreenName, $"{ScreenName} AddPattern" }
                                }
                            );
                            return;
                        }
                    }
                }

                // Same key check and switch dialog as in selection, with wording for editing or
                // cloning. The drawing below uses the pattern's positions for the current key, so
                // a mismatch stops the action.
                if ((item.Pattern.IsKeySpecific) && (item.Pattern.Key != _settingsService.Key.ToOffset()))
                {
                    IEnumerable<NoteWithEnharmonic> keysToSwitchTo = item.Pattern.Key.ToNoteWithEnharmonic().ListEnharmonicEquivalentsIncludingSourceNote();

                    if (keysToSwitchTo.Count() > 2) throw new Exception("Can't be 3 enharmonic equivalents");

                    // Past-tense verb inserted into the dialog text, e.g. "it can't be edited".
                    var editOrCloneActionString = action == "Edit" ? "edited" : "cloned";

                    if (keysToSwitchTo.Count() == 2)
                    {
                        var key1 = keysToSwitchTo.First();
                        var key2 = keysToSwitchTo.Last();

                        var key1Name = key1.GetNameForNote(NotesType);
                        var key2Name = key2.GetNameForNote(NotesType);

                        var result = await _dialogsService.ShowConfirmationWithTwoOptions("Confirmation",
                                                                                            $"Since this pattern is Key specific ({key1Name} / {key2Name}) it can't be {editOrCloneActionString} " +
                                                                                            $"unless selected Key/Root note is {key1Name} or {key2Name}.\n\nDo you wanna switch the Key to {key1Name} or {key2Name} ?",
                                                                                            key1Name, key2Name, "NO");

                        if (result == ConfirmationResult.Decline) return;
                        else if (result == ConfirmationResult.Accept1)
                            await SelectKey(key1);
                        else if (result == ConfirmationResult.Accept2)
                            await SelectKey(key2);
                        else
                            throw new NotSupportedException("Such confirmation result isn't supported");
                    }
                    else
                    {
                        var keyToSwitchTo = keysToSwitchTo.First();
                        var noteToSwitchTo = keyToSwitchTo.GetNameForNote(NotesType);

                        var confirmationResult = await _dialogsService.ShowConfirmation("Confirmation",
                                                                                        $"Since this pattern is Key specific ({noteToSwitchTo}) it can't be {editOrCloneActionString} unless " +
                                                                                        $"selected Key/Root note is {noteToSwitchTo}." +
                                                                                        $"\n\nDo you wanna switch the Key to {noteToSwitchTo}?", "YES", "NO");
                        if (confirmationResult)
                        {
                            await SelectKey(keyToSwitchTo);
                        }
                        else
                        {
                            return; //User rejected Key switch
                        }
                    }
                }


                if (action == "Edit")
                {
                    // Edit keeps the existing pattern object, so accepting later updates that
                    // pattern. Clone starts a new pattern in the same group, with the next order
                    // value: orders 0, 1 and 4 give 5, and an empty group gives 0.
                    _patternToAdd = item.Pattern;
                }
                else if (action == "Clone")
                {
                    _patternToAdd = new FretboardPattern()
                    {
                        GroupId = item.Group.Id,
                        Order = item.Group.Patterns.Any() ? item.Group.Patterns.Max(x => x.Order) + 1 : 0
                    };
                }
                else
                {
                    // Only Edit and Clone reach this branch, so this throw marks an impossible
                    // action.
                    throw new NotSupportedException("No such action");
                }

                IEnumerable<FretboardLocation> newLocations;
                // With no fitting offset, the stored locations are drawn unshifted, dropping notes
                // beyond NumberOfFrets. The result may be empty, and then nothing is drawn.
                if (item.LocationOffsets.Any() == false)
                {
                    //This pattern doesn't fit the fretboard
                    newLocations = item.Pattern.Locations.Where(x => x.Fret <= NumberOfFrets).ToList(); //Select everything that fits. If is empty then isn't selected
                }
                else
                {
                    // Otherwise the pattern is drawn at its first fitting position, shifted by
                    // LocationOffsets[0].
                    newLocations = OffsetLocations(item.Pattern.Locations, item.LocationOffsets[0]);
                }

                if (item.LocationOffsets.Any())
                {
                    // Requests centering on the shifted fret range: MinFret 2, MaxFret 5 and
                    // offset 3 give frets 5 to 8. With no offset and nothing drawn, no centering
                    // is requested.
                    CenterFretsRangeRequested?.Invoke(item.MinFret + item.LocationOffsets[0], item.MaxFret + item.LocationOffsets[0]);
                }
                else if (newLocations.Any())
                {
                    CenterFretsRangeRequested?.Invoke(newLocations.Min(x => x.Fret), newLocations.Max(x => x.Fret));
                }

                // The pattern's notes are loaded into the editing overlays, and the barre and
                // muted-string settings are copied from the pattern. This means accepting without
                // changes keeps those settings.
                ApplyFretboardLocationOverlaysVisibilty(newLocations);
                IsMutedStringIndicatorEnabled = item.Pattern.IsMutedStringIndicatorEnabled;
                IsBarreIndicatorEnabled = item.Pattern.IsBarreIndicatorEnabled;
                UpdateBarre(newLocations, IsBarreIndicatorEnabled);
                UpdateMutedStrings(newLocations, IsMutedStringIndicatorEnabled);

                // Editing mode starts only after the overlays are filled. ExecuteAddPatternCommand
                // ignores taps while this flag is set.
                IsAddingPattern = true;
                UpdateMarkers();
            }
            else if (action == "Rename")
            {
                string newName = await _dialogsService.ShowEntryPopup("Pattern name", item.Pattern.Name, validators: new ITextValidator[] { new TextIsNotEmptyValidator { ErrorMessage = "Enter pattern name" } });
                // A null or empty result leaves the name unchanged, and nothing is saved.
                if (string.IsNullOrEmpty(newName) == false)
                {
                    item.Pattern.Name = newName;
                    await _fretboardPatternService.UpdatePattern(item.Pattern);
                    // The display name is rebuilt after saving because it depends on NotesType as
                    // well as the stored name.
                    item.UpdateName(NotesType);
                    _telemetryService.TrackAction("PatternRenamed");
                }
            }
        }

        /// <summary>
        /// Free users may have one custom group; once any non-system header exists, the upgrade
        /// popup opens instead.
        /// </summary>
        private async Task ExecuteAddPatternGroupCommand(AddPatternGroupItem item)
        {
            if (_purchaseService.IsPro == false)
            {
                bool isCustomGroupExist = PatternMenuItems.Any(x => (x is PatternGroupHeader header) && (header.Group.IsSystem == false));
                if (isCustomGroupExist)
                {
                    await _navigationService.NavigateAsync(
                        "UpgradePopup",
                        new NavigationParameters
                        {
                            { "message", "Only 1 custom pattern group can be added per tuning/scale combo in the free version of the app. " +
                                        "Please upgrade to be able to create unlimited number of custom pattern groups and unlock all pro patterns" },
                            { NavigatedFromScreenName, $"{ScreenName} AddPatternGroup" }
                        }
                    );
                    return;
                }
            }

            string newGroupName = await _dialogsService.ShowEntryPopup("Group name", null, validators: new ITextValidator[] { new TextIsNotEmptyValidator { ErrorMessage = "Enter group name" } });
            // A cancelled or empty name stops here, before anything is stored.
            if (string.IsNullOrEmpty(newGroupName)) return;

            // Groups are ordered after the highest existing order: headers with orders 0 and 2
            // give 3, and no headers give 0.
            int order = PatternMenuItems.Any(x => x is PatternGroupHeader) ? PatternMenuItems.Where(x => x is PatternGroupHeader).Select(x => ((PatternGroupHeader)x).Group).Max(x => x.Order) + 1 : 0;

            FretboardPatternGroup groupToAdd = new FretboardPatternGroup
            {
                Name = newGroupName,
                ScaleId = _settingsService.SelectedScaleId,
                TuningId = _tuning.Id,
                Order = order,
                Patterns = new List<FretboardPattern>()
            };

            // The group is stored before its header and add-pattern item are placed in the menu.
            await _fretboardPatternService.AddGroup(groupToAdd);
            var groupHeader = new PatternGroupHeader { Group = groupToAdd };

            // The new group goes just above the add-group item, which is not last when custom groups
            // are on top. The second insert places the group's add item right after its header.
            var addGroupIndex = PatternMenuItems.IndexOf(item);
            PatternMenuItems.Insert(addGroupIndex, groupHeader);
            PatternMenuItems.Insert(addGroupIndex + 1, new AddPatternItem { Group = groupToAdd });
            _telemetryService.TrackAction("PatternGroupAdded");
        }

        private async Task ExecuteAddPatternCommand(AddPatternItem item)
        {
            // Ignored while a pattern is already being drawn, so an unsaved draft isn't replaced.
            if (IsAddingPattern == true) return;

            if (_purchaseService.IsPro == false)
            {
                //Check if the patter limit is reached
                int patternsCount = PatternMenuItems.Count(x => (x is PatternItem p) && (p.Pattern.IsSystem == false));
                if (patternsCount >= 3)
                {
                    await _navigationService.NavigateAsync(
                                "UpgradePopup",
                                new NavigationParameters
                                {
                                    { "message", "Only 3 custom patterns can be added per tuning/scale combo in the free version of the app. " +
                                                 "Please upgrade to be able to create unlimited number of custom patterns and unlock all pro patterns" },
                                    { NavigatedFromScreenName, $"{ScreenName} AddPattern" }
                                }
                            );
                    return;
                }
            }

            // Accept collects the overlays whose IsVisible is false as the chosen notes. Making
            // every overlay visible here starts the new pattern with no notes chosen.
            ApplyFretboardLocationOverlaysVisibility(true);

            // The new pattern joins this group with order one past the group's highest, or 0 for
            // an empty group.
            _patternToAdd = new FretboardPattern()
            {
                GroupId = item.Group.Id,
                Order = item.Group.Patterns.Any() ? item.Group.Patterns.Max(x => x.Order) + 1 : 0
            };

            // A new pattern starts with both indicators off and any barre or muted marks from the
            // shown pattern removed.
            IsMutedStringIndicatorEnabled = false;
            IsBarreIndicatorEnabled = false;
            CleanBarre();
            CleanMutedStrings();

            IsAddingPattern = true;
            UpdateMarkers();
        }

        /// <summary>
        /// Leaves drawing mode without saving. If a pattern is selected, its barre and muted-string
        /// indicators are redrawn from that pattern's own flags, undoing any toggles made while
        /// drawing.
        /// </summary>
        private void ExecuteCancelAddingPatternCommand()
        {
            ApplyFretboardLocationOverlaysVisibility(false);

            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                // Finds the selected pattern by id among the selectable entries, only to read its
                // indicator flags; First throws if no entry has that id.
                var selectedPatternLocation = _selectablePatterns.First(x => x.PatternItem.Pattern.Id == _settingsService.SelectedFretboardPatternId);

                UpdateBarre(_currentPattern, selectedPatternLocation.PatternItem.Pattern.IsBarreIndicatorEnabled);
                UpdateMutedStrings(_currentPattern, selectedPatternLocation.PatternItem.Pattern.IsMutedStringIndicatorEnabled);
            }
            else
            {
                CleanBarre();
                CleanMutedStrings();
            }
            IsAddingPattern = false;
            UpdateMarkers();
        }

        private async Task ExecuteAcceptPatternCommand()
        {
            // Only overlays with IsVisible false are taken as chosen notes, each copied into a new
            // location by string and fret.
            var visibleLocations = FretLocationOverlays.Where(x => x.IsVisible == false).Select(x => new FretboardLocation { String = x.String, Fret = x.Fret }).ToList();

            // A pattern with no notes is refused with a message, and drawing mode stays on.
            if (visibleLocations.Count == 0)
            {
                await _dialogsService.ShowMessage("Error", "Select at least one note");
                return;
            }

            // The popup receives the draft pattern (existing for Edit, new for Add and Clone), the
            // chosen notes, the current key and both indicator flags.
            var parameters = new NavigationParameters
            {
                { "pattern", _patternToAdd },
                { "locations", visibleLocations },
                { "key", _settingsService.Key },
                { "isMutedStringIndicatorEnabled", IsMutedStringIndicatorEnabled },
                { "isBarreIndicatorEnabled", IsBarreIndicatorEnabled }
            };

            await _navigationService.NavigateAsync("AddOrEditFretboardPatternPopup", parameters);
        }

        /// <summary>
        /// Toggles scoping to one group. Scoping keeps the current selection only when nothing is
        /// selected or the selected pattern is in the group. Otherwise it clears the fretboard and
        /// shows a pattern from the group. Unscoping only widens the selectable set and leaves the
        /// fretboard as it is.
        /// </summary>
        private void ExecuteScopeGroupCommand(PatternGroupHeader groupHeader)
        {
            if (groupHeader.IsScoped == false)
            {
                // True when there is no selection or the selection belongs to this group. In
                // either case the shown pattern can stay; false means it lies outside the new
                // scope.
                bool isSelectedPatternAffected = (_settingsService.SelectedFretboardPatternId == 0) || (groupHeader.Group.Patterns.Any(x => x.Id == _settingsService.SelectedFretboardPatternId));
                if (isSelectedPatternAffected == false)
                {
                    CleanPattern();
                    _settingsService.LastSelectedFretboardPatternId = 0;
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                    UpdateMarkers();
                }

                // A last-selected pattern outside the group is forgotten, so a restore can't bring
                // back a pattern the scope excludes.
                if ((_settingsService.LastSelectedFretboardPatternId != 0) && (groupHeader.Group.Patterns.Any(x => x.Id == _settingsService.LastSelectedFretboardPatternId) == false))
                {
                    _settingsService.LastSelectedFretboardPatternId = 0;
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                }

                // The scope id is saved before the lists are rebuilt, so the rebuild reflects the
                // new group.
                _settingsService.ScopedPatternGroupId = groupHeader.Group.Id;
                UpdatePatternsCanBeSelected(PatternMenuItems);
                UpdateSelectablePatternList(PatternMenuItems);

                PatternMenuItems.ForEach(x =>
                {
                    if (x is PatternGroupHeader h) h.IsScoped = (h == groupHeader);
                });

                // Only when the old selection was cleared does the first selectable entry in the
                // group replace it. If the group has nothing selectable, the fretboard stays
                // empty.
                if ((isSelectedPatternAffected == false) && (_selectablePatterns != null) && (_selectablePatterns.Any()))
                {
                    // The setting chooses between the first entry in list order and the first
                    // entry at a pattern's base position (offset index 0).
                    if (_settingsService.IsLocationBaseOrderWhilePatternSwitch == true)
                    {
                        var firstPattern = _selectablePatterns.First();

                        SetFretboardPattern(firstPattern);
                    }
                    else
                    {
                        var firstPattern = _selectablePatterns.First(x => x.OffsetIndex == 0);

                        SetFretboardPattern(firstPattern);
                    }


                    UpdateMarkers();
                }

                // System groups also report tuning, scale and group names; custom group names are
                // not sent.
                if (groupHeader.Group.IsSystem)
                {
                    _telemetryService.TrackProperty("SystemGroupScopedTo", $"{_tuning.SystemName} / {_selectedScale.SystemName} : {groupHeader.Group.Name}");
                }
                _telemetryService.TrackAction("ScopedToGroup");
            }
            else
            {
                // Zero means no scope, the same value the selection handler checks before
                // rescoping.
                _settingsService.ScopedPatternGroupId = 0;
                UpdatePatternsCanBeSelected(PatternMenuItems);
                UpdateSelectablePatternList(PatternMenuItems);

                groupHeader.IsScoped = false;

                _telemetryService.TrackAction("UnscopedFromGroup");
            }
        }

        /// <summary>
        /// The item is not used; whatever pattern is on the fretboard is cleared and the markers
        /// are redrawn.
        /// </summary>
        private void ExecuteUnselectPatternCommand(PatternItem item)
        {
            CleanPattern();
            UpdateMarkers();
        }
    }
}
