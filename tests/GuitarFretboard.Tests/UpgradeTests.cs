/*
 * Exercises Pro purchase, purchase restore, rating, bug reports, what's new and ads through the
 * view models, on the billing implementation from Plugin.InAppBilling with no owned purchases
 * unless OwnForeverPurchase is called. Tests that set an owned purchase clear it in a finally
 * block, because CrossInAppBilling.Current is static and shared with later tests. Popups are
 * reached with RunUntilPopup, which runs a command and waits until a popup of the given type is on
 * top.
 */
using Android.Content;
using GuitarFretboard.Models;
using GuitarFretboard.Pages;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.ViewModels;
using GuitarFretboard.ViewModels.Popups;
using Plugin.InAppBilling;

namespace GuitarFretboard.Tests;

/// <summary>Upgrade and purchases on the billing stand-in (unpaid), rate, email, what's new.</summary>
public class UpgradeTests
{
    [Fact]
    public async Task A_purchase_does_not_go_through_and_the_app_says_so_and_stays_free()
    {
        var app = await TestApp.StartAsync();
        await app.NavigateAsync("SelectScalePage");
        await app.WaitUntil(() => app.ViewModel<SelectScalePageViewModel>().ScalesMenu?.Any() == true);
        var scales = app.ViewModel<SelectScalePageViewModel>();
        // Selecting this scale is expected to open the UpgradePopup instead of applying the scale.
        var harmonicMinor = scales.ScalesMenu.SelectMany(x => x).OfType<ScaleItem>().First(x => x.Scale.SystemName == "HARMONIC MINOR");
        await app.RunUntilPopup<UpgradePopup>(scales.SelectScaleCommand, harmonicMinor);

        app.ViewModel<UpgradePopupViewModel>().AcceptCommand.Execute(null);
        await app.WaitUntil(() => app.CurrentPage is UpgradePage && !app.ViewModel<UpgradePageViewModel>().IsBusy);

        // Without a completed purchase, BuyCommand is expected to end in an error message.
        var message = await app.RunUntilPopup<MessagePopup>(app.ViewModel<UpgradePageViewModel>().BuyCommand);

        Assert.Equal("Error", ((MessagePopupViewModel)message.BindingContext).Title);
        // A failed purchase must leave IsPro false.
        Assert.False(app.Settings.IsPro);
    }

    [Fact]
    public async Task Restore_finds_nothing_until_the_store_reports_a_purchase_then_Pro_unlocks()
    {
        var app = await TestApp.StartAsync();
        await app.NavigateAsync("UpgradePage");
        await app.WaitUntil(() => !app.ViewModel<UpgradePageViewModel>().IsBusy);

        // With no owned purchase, restore reports that Pro was never bought.
        var message = await app.RunUntilPopup<MessagePopup>(app.ViewModel<UpgradePageViewModel>().RestorePurchasesCommand);
        Assert.Equal("You haven't bought Pro version of the app", ((MessagePopupViewModel)message.BindingContext).Message);
        await app.GoBackAsync();

        // Set only after the first restore, so the same command gives the other result; the
        // finally block clears it.
        OwnForeverPurchase();
        try
        {
            await app.RunUntilPopup<UpgradedPopup>(app.ViewModel<UpgradePageViewModel>().RestorePurchasesCommand);
            Assert.True(app.Settings.IsPro);
        }
        finally
        {
            ((InAppBillingImplementation)CrossInAppBilling.Current).ClearOwnedPurchasesForTest();
        }
    }

    [Fact]
    public async Task Rate_opens_the_store_page_of_the_app()
    {
        var app = await TestApp.StartAsync();
        // StartedActivities is static and may be written from other threads, so it is cleared and
        // read under its lock.
        lock (Context.StartedActivities)
            Context.StartedActivities.Clear();

        app.ViewModel<FretboardPageViewModel>().MenuItemSelectedCommand.Execute(app.ViewModel<FretboardPageViewModel>().MenuItems.Single(x => x.Action == MenuAction.RateApp));
        await TestApp.Settle();

        lock (Context.StartedActivities)
            Assert.Contains(Context.StartedActivities, x => x.Data.ToString().Contains(Stubs.Device.PackageName));
    }

    [Fact]
    public async Task Report_a_bug_composes_an_email_after_the_confirmation()
    {
        var app = await TestApp.StartAsync();
        // The email list is static and kept between tests, so it is cleared before counting.
        Stubs.Device.Emails.Clear();
        var vm = app.ViewModel<FretboardPageViewModel>();

        var confirmation = await app.RunUntilPopup<FullScreenConfirmationPopup>(vm.MenuItemSelectedCommand, vm.MenuItems.Single(x => x.Action == MenuAction.ReportBug));
        ((ConfirmationPopupViewModel)confirmation.BindingContext).DeclineCommand.Execute(null);
        await app.WaitUntil(() => Stubs.Device.Emails.Count == 1);

        Assert.StartsWith("BUG", Stubs.Device.Emails[0].Subject);
    }

    [Fact]
    public async Task Whats_new_shows_after_an_update()
    {
        // The first start records version 1.0.4, so the next start on the same data sees an
        // update.
        await TestApp.StartAsync(appVersion: "1.0.4");
        // untilFretboard: false returns without waiting for the fretboard, so the test waits for
        // the popup instead.
        var updated = await TestApp.StartAsync(keepData: true, appVersion: "1.0.6", untilFretboard: false);

        await updated.WaitUntil(() => updated.TopPopup is TextSectionsPopup);

        Assert.Contains(((TextSectionsPopupViewModel)updated.TopPopup.BindingContext).TextSections, x => x.Name == "Version 1.0.6");
    }

    [Fact]
    public async Task The_start_checks_the_stores_purchases_and_grants_what_it_reports()
    {
        // The purchase is set before the start so that the purchase check at start-up finds it.
        OwnForeverPurchase();
        try
        {
            var app = await TestApp.StartAsync(untilFretboard: false);

            await app.WaitUntil(() => app.TopPopup is UpgradedPopup);
            Assert.True(app.Settings.IsPro);
        }
        finally
        {
            ((InAppBillingImplementation)CrossInAppBilling.Current).ClearOwnedPurchasesForTest();
        }
    }

    [Fact]
    public async Task An_ad_is_requested_for_a_free_user_once_a_day_and_never_for_Pro()
    {
        var app = await TestApp.StartAsync();
        var ads = app.Services.GetRequiredService<Services.IAdService>();
        // Yesterday's date keeps the once-a-day rule from blocking the request.
        app.Settings.LastAdShowedDate = DateTime.Today.AddDays(-1);

        app.Settings.IsPro = true;
        ads.LoadInterstitial();
        // For a Pro user, LoadInterstitial starts no request.
        Assert.False(ads.IsLoading);

        app.Settings.IsPro = false;
        ads.LoadInterstitial();
        Assert.True(ads.IsLoading);
        // Right after the request, the ad is loading but not yet loaded.
        Assert.False(ads.IsLoaded);
    }

    /// <summary>Only a test makes the store stand-in report the lifetime purchase as owned.</summary>
    private static void OwnForeverPurchase() =>
        ((InAppBillingImplementation)CrossInAppBilling.Current).SetOwnedPurchaseForTest(new InAppBillingPurchase
        {
            ProductId = "normelin.guitarfretboard.forever",
            State = PurchaseState.Purchased,
            TransactionIdentifier = "test",
            TransactionDateUtc = DateTime.UtcNow,
            PurchaseToken = "token",
            IsAcknowledged = true
        }, ItemType.InAppPurchase);
}
