using Android.Media;
using Android.Runtime;
using GuitarFretboard.Pages;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.Tests;

/// <summary>
/// Starts the app as Android does (MainApplication, then MainActivity) on the device stand-ins, in a new data
/// folder, and waits until the fretboard page is on top.
/// </summary>
internal sealed class TestApp
{
    private static readonly string TestRunDirectory = Path.Combine(Path.GetTempPath(), $"guitarfretboard-tests-{Environment.ProcessId}");
    private static int _starts;
    private static string _dataDirectory;
    private static readonly SemaphoreSlim OneAppAtATime = new(1, 1);

    public IServiceProvider Services { get; private init; }
    public MainActivity Activity { get; private init; }
    public INavigationService Navigation => Services.GetRequiredService<INavigationService>();
    public ISettingsService Settings => Services.GetRequiredService<ISettingsService>();
    public Window Window => (Window)Activity.MauiWindow;

    public Page CurrentPage => Window.Page is NavigationPage navigationPage ? navigationPage.CurrentPage : Window.Page;

    /// <summary>The activity's decor view: the popups are its children after the content frame.</summary>
    public Android.Views.ViewGroup DecorView => (Android.Views.ViewGroup)Activity.Window.DecorView;

    public PopupPage TopPopup => Enumerable.Range(0, DecorView.ChildCount).Select(DecorView.GetChildAt)
        .Select(x => (x as Microsoft.Maui.Platform.ContentViewGroup)?.CrossPlatformLayout as PopupPage).LastOrDefault(x => x != null);

    public List<string> Sounds
    {
        get
        {
            lock (SoundPool.Plays)
                return SoundPool.Plays.Select(x => Path.GetFileName(x.FilePath)).ToList();
        }
    }

    /// <summary>Starts the app; keepData keeps the folder of the previous start, as a second start of the device would.</summary>
    public static async Task<TestApp> StartAsync(bool keepData = false, string appVersion = "1.0.6", bool untilFretboard = true, string appBuild = "1")
    {
        await OneAppAtATime.WaitAsync();
        try
        {
            // The app's continuations run on the pool, as they do on the device, not on the test runner's context.
            SynchronizationContext.SetSynchronizationContext(null);
            // A new device folder each start (the previous one's leftover work keeps to its own); keepData starts again on the last.
            if (!keepData || _dataDirectory is null)
                _dataDirectory = Path.Combine(TestRunDirectory, (++_starts).ToString());

            Stubs.Device.Install(_dataDirectory, appVersion, appBuild);
            // On a device each start is a new process, which computes the database path anew.
            DatabaseService.DatabasePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "database.db");
            lock (SoundPool.Plays)
                SoundPool.Plays.Clear();

            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            var activity = new MainActivity();
            activity.PerformCreate();
            activity.PerformResume();

            var app = new TestApp { Services = IPlatformApplication.Current.Services, Activity = activity };
            if (untilFretboard)
                await app.WaitUntil(() => app.CurrentPage is FretboardPage && app.CurrentPage.BindingContext is ViewModels.FretboardPageViewModel { IsBusy: false });
            return app;
        }
        finally
        {
            OneAppAtATime.Release();
        }
    }

    public async Task NavigateAsync(string key, NavigationParameters parameters = null)
    {
        await Navigation.NavigateAsync(key, parameters);
        await Settle();
    }

    public async Task GoBackAsync(NavigationParameters parameters = null)
    {
        await Navigation.GoBackAsync(parameters);
        await Settle();
    }

    /// <summary>Gives the view models' fire-and-forget work time to end.</summary>
    public static Task Settle() => Task.Delay(300);

    public async Task WaitUntil(Func<bool> condition, int timeoutMilliseconds = 20000)
    {
        var start = Environment.TickCount64;
        while (!condition())
        {
            if (Environment.TickCount64 - start > timeoutMilliseconds)
                throw new TimeoutException($"Waited in vain; the page on top is {CurrentPage?.GetType().Name}.");
            await Task.Delay(20);
        }
    }

    /// <summary>Runs a command whose work waits on a popup, and returns when that popup is on top.</summary>
    public async Task<TPopup> RunUntilPopup<TPopup>(System.Windows.Input.ICommand command, object parameter = null) where TPopup : PopupPage
    {
        command.Execute(parameter);
        await WaitUntil(() => TopPopup is TPopup);
        return (TPopup)TopPopup;
    }

    /// <summary>The layout pass a device makes for the page's fretboard: measured at the screen's height, then arranged.</summary>
    public Controls.Fretboard.Fretboard LayOutFretboard()
    {
        var fretboard = ((IVisualTreeElement)CurrentPage).GetVisualTreeDescendants().OfType<Controls.Fretboard.Fretboard>().Single();
        var size = ((IView)fretboard).Measure(double.PositiveInfinity, 320);
        ((IView)fretboard).Arrange(new Rect(Point.Zero, size));
        return fretboard;
    }

    public T ViewModel<T>() where T : class => (TopPopup?.BindingContext as T) ?? (CurrentPage.BindingContext as T);
}
