/*
 * Drives the fretboard page's focus and pattern features through its view model and popups, then
 * checks the outcome in the services' stored data and in settings. The helpers chain the steps a
 * user takes: AddGroup opens the pattern menu and names a new group, SaveAs names and saves the
 * pattern being added, and ContextAction picks an entry from a pattern's action list. Each step
 * waits for its popup to open or close and lets the app settle before the next, because commands
 * finish asynchronously and the menu is rebuilt after each change.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Models;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.Services;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Tests;

/// <summary>Focus selections and patterns on the fretboard page.</summary>
public class FocusAndPatternTests
{
    [Fact]
    public async Task A_focus_selection_is_saved_under_a_name_and_loaded_back()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        // Focus mode must be on before the tap, or the tap at string 0, fret 5 would not be taken
        // as a selection.
        vm.FocusCommand.Execute(null);
        vm.FretboardTapCommand.Execute(new FretboardLocation { String = 0, Fret = 5 });
        // Lets the tap's asynchronous handling finish before the selection is saved.
        await TestApp.Settle();

        // RunUntilPopup runs the command and hands back the popup it opens; the popup's
        // BindingContext is its view model.
        var save = await app.RunUntilPopup<SaveFocusSelectionPopup>(vm.SaveFocusSelectionCommand);
        ((SaveFocusSelectionPopupViewModel)save.BindingContext).Name = "Fifth fret";
        ((SaveFocusSelectionPopupViewModel)save.BindingContext).SaveCommand.Execute(null);
        // The save ends when the popup closes, so the database is read only after that.
        await app.WaitUntil(() => app.TopPopup is null);
        // Single holds because the app starts on fresh data here, so the one just saved is the
        // only entry.
        var saved = (await app.Services.GetRequiredService<IFocusSelectionService>().GetAll()).Single();
        Assert.Equal("Fifth fret", saved.Name);
        Assert.Contains(saved.SelectedNotes, x => x.String == 0 && x.Fret == 5);

        // Clearing first means the later focus can come only from the loaded selection.
        vm.ClearFocusSelectionCommand.Execute(null);
        var load = await app.RunUntilPopup<LoadFocusSelectionPopup>(vm.LoadFocusSelectionCommand);
        // FocusSelections is filled asynchronously after the popup opens and may be null until
        // then, hence the null-aware check.
        await app.WaitUntil(() => ((LoadFocusSelectionPopupViewModel)load.BindingContext).FocusSelections?.Any() == true);
        ((LoadFocusSelectionPopupViewModel)load.BindingContext).SelectCommand.Execute(((LoadFocusSelectionPopupViewModel)load.BindingContext).FocusSelections.Single());
        await app.WaitUntil(() => app.TopPopup is null);
        // Loading only restores the selection; accepting it is what turns focus on and writes the
        // locations to settings.
        vm.AcceptFocusCommand.Execute(null);

        Assert.True(vm.IsFocused);
        Assert.Contains(app.Settings.FocusedFretLocations, x => x.String == 0 && x.Fret == 5);
    }

    [Fact]
    public async Task The_strings_tool_keeps_its_instruction_on_the_next_start()
    {
        var app = await TestApp.StartAsync();
        // Choosing the strings tool is stored at once; no save step follows.
        app.ViewModel<FretboardPageViewModel>().ChangeFocusSelectionToolCommand.Execute(FocusSelectionTool.String);

        // keepData starts a second app on the same stored data, so the tool chosen above is read
        // back on start and its instruction is shown.
        var restarted = await TestApp.StartAsync(keepData: true);
        Assert.Contains(((IVisualTreeElement)restarted.CurrentPage).GetVisualTreeDescendants().OfType<Label>(), x => x.Text == "Select strings you want to focus on");
    }

    [Fact]
    public async Task A_pattern_is_added_cloned_renamed_and_removed_in_a_custom_group()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        var patterns = app.Services.GetRequiredService<IFretboardPatternService>();
        // Patterns can be added only to a custom group, so one is made first.
        await AddGroup(app, vm, "Mine");

        // Add: the open high E, which is in the scale, then a name.
        vm.AddPatternCommand.Execute(vm.PatternMenuItems.OfType<AddPatternItem>().Single(x => x.Group.Name == "Mine"));
        await app.WaitUntil(() => vm.IsAddingPattern);
        // Tapping string 0, fret 0 while adding puts that location in the new pattern.
        vm.FretboardTapCommand.Execute(new FretboardLocation { String = 0, Fret = 0 });
        await TestApp.Settle();
        await SaveAs(app, vm, "Open E");
        // Groups are stored per tuning and scale, so they are read back for the ones selected in
        // settings.
        var group = (await patterns.GetGroups(app.Settings.SelectedTuningId, app.Settings.SelectedScaleId)).Single(x => x.Name == "Mine");
        Assert.Equal("Open E", group.Patterns.Single().Name);

        // Clone, then rename the clone.
        await ContextAction(app, vm, "Open E", "Clone");
        // Clone starts adding mode with a copy of the pattern, which must then be saved under a
        // new name.
        await app.WaitUntil(() => vm.IsAddingPattern);
        await SaveAs(app, vm, "Copy");
        await ContextAction(app, vm, "Copy", "Rename");
        // Rename asks for the new name in an entry popup.
        await app.WaitUntil(() => app.TopPopup is EntryPopup);
        ((EntryPopupViewModel)app.TopPopup.BindingContext).Text = "Renamed";
        ((EntryPopupViewModel)app.TopPopup.BindingContext).AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.TopPopup is null);

        // Remove the first.
        await ContextAction(app, vm, "Open E", "Remove");
        // Remove asks for confirmation before deleting.
        await app.WaitUntil(() => app.TopPopup is ConfirmationPopup);
        ((ConfirmationPopupViewModel)app.TopPopup.BindingContext).AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.TopPopup is null);
        // Lets the menu rebuild before the stored groups are read.
        await TestApp.Settle();

        group = (await patterns.GetGroups(app.Settings.SelectedTuningId, app.Settings.SelectedScaleId)).Single(x => x.Name == "Mine");
        // Only the renamed clone is left once the original is removed.
        Assert.Equal("Renamed", group.Patterns.Single().Name);
        // The clone kept the original's single location, the open high E.
        Assert.Single(group.Patterns.Single().Locations, x => x.String == 0 && x.Fret == 0);
    }

    [Fact]
    public async Task A_free_user_gets_one_custom_pattern_group_then_the_upgrade_popup()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        await AddGroup(app, vm, "Mine");

        // A free user's second custom group opens the upgrade popup in place of the name entry.
        await app.RunUntilPopup<UpgradePopup>(vm.AddPatternGroupCommand, vm.PatternMenuItems.OfType<AddPatternGroupItem>().Single());
    }

    [Fact]
    public async Task With_custom_groups_on_top_a_new_group_joins_them_above_the_system_ones()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        // Pro lifts the one-group limit, and the on-top setting places custom groups above the
        // system ones.
        app.Settings.IsPro = true;
        app.Settings.IsCustomPatternGroupOnTop = true;
        await AddGroup(app, vm, "Mine");
        // The parameter tells the page the on-top setting changed, so it rebuilds the menu in that
        // order.
        await app.GoBackAsync(new Services.Navigation.NavigationParameters { { "isCustomPatternGroupOnTopChanged", true } });

        await AddGroup(app, vm, "Second");

        // New custom groups join after the existing custom ones and stay above the system group
        // named Positions.
        Assert.Equal(["Mine", "Second", "Positions"], vm.PatternMenuItems.OfType<PatternGroupHeader>().Select(x => x.Group.Name));
    }

    [Fact]
    public async Task Turning_off_the_muted_string_indicator_in_the_pattern_settings_clears_the_crosses()
    {
        var app = await TestApp.StartAsync();
        var vm = app.ViewModel<FretboardPageViewModel>();
        await AddGroup(app, vm, "Mine");
        vm.AddPatternCommand.Execute(vm.PatternMenuItems.OfType<AddPatternItem>().Single(x => x.Group.Name == "Mine"));
        await app.WaitUntil(() => vm.IsAddingPattern);
        // With the indicator on, a string that has no location in the pattern gets a muted cross.
        vm.MutedStringIndicatorCommand.Execute(null);
        vm.FretboardTapCommand.Execute(new FretboardLocation { String = 0, Fret = 0 });
        await TestApp.Settle();
        await SaveAs(app, vm, "Open E");
        // Only string 0 has a location, so 5 of the 6 strings show the cross.
        Assert.Equal(5, vm.FretboardStrings.Count(x => x.IsMutedCrossVisible));

        var settings = await app.RunUntilPopup<PatternsSettingsPopup>(vm.PatternMenuSettingsCommand);
        ((PatternsSettingsPopupViewModel)settings.BindingContext).IsMutedStringIndicatorEnabled = false;
        // Going back closes the settings popup, which puts the turned-off indicator into effect.
        await app.GoBackAsync();

        Assert.DoesNotContain(vm.FretboardStrings, x => x.IsMutedCrossVisible);
    }

    private static async Task AddGroup(TestApp app, FretboardPageViewModel vm, string name)
    {
        // The menu items are built asynchronously after the menu opens, so the helper waits for
        // the add-group item.
        vm.OpenPatternMenuCommand.Execute(null);
        // PatternMenuItems can be null before the menu is built, hence the null-aware check.
        await app.WaitUntil(() => vm.PatternMenuItems?.OfType<AddPatternGroupItem>().Any() == true);
        var entry = await app.RunUntilPopup<EntryPopup>(vm.AddPatternGroupCommand, vm.PatternMenuItems.OfType<AddPatternGroupItem>().Single());
        ((EntryPopupViewModel)entry.BindingContext).Text = name;
        ((EntryPopupViewModel)entry.BindingContext).AcceptCommand.Execute(null);
        // The new header shows once the menu is rebuilt with the group.
        await app.WaitUntil(() => vm.PatternMenuItems.OfType<PatternGroupHeader>().Any(x => x.Group.Name == name));
        await TestApp.Settle();
    }

    private static async Task SaveAs(TestApp app, FretboardPageViewModel vm, string name)
    {
        // Accepting the pattern being added opens the popup that asks for its name.
        var popup = await app.RunUntilPopup<AddOrEditFretboardPatternPopup>(vm.AcceptPatternCommand);
        ((AddOrEditFretboardPatternPopupViewModel)popup.BindingContext).Name = name;
        ((AddOrEditFretboardPatternPopupViewModel)popup.BindingContext).SaveCommand.Execute(null);
        // Saving both closes the popup and ends adding mode; the next step needs both.
        await app.WaitUntil(() => app.TopPopup is null && !vm.IsAddingPattern);
        await TestApp.Settle();
    }

    private static async Task ContextAction(TestApp app, FretboardPageViewModel vm, string patternName, string action)
    {
        // Settling first lets the menu show the latest add or rename, so the pattern is found by
        // its current name.
        await TestApp.Settle();
        var item = vm.PatternMenuItems.OfType<PatternItem>().Single(x => x.Pattern.Name == patternName);
        var list = await app.RunUntilPopup<ActionListPopup>(vm.OpenPatternContextMenuCommand, item);
        var actions = (ActionListPopupViewModel)list.BindingContext;
        // Each action's Action value is its label string, which is what picks Clone, Rename or
        // Remove.
        actions.SelectActionCommand.Execute(actions.Actions.Single(x => (string)x.Action == action));
        // The chosen action may open another popup, so the wait is for the list to go rather than
        // for no popup.
        await app.WaitUntil(() => app.TopPopup is not ActionListPopup);
    }
}
