using Android.Runtime;
using GuitarFretboard;
using GuitarFretboard.Controls.Fretboard;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SkiaSharp;

// The device: its data folder (the first argument) holds the app's files and preferences between starts.
var dataDirectory = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
GuitarFretboard.Stubs.Device.Install(dataDirectory, "1.0.6");

// What Android does when the app is launched: create the application, then the main activity.
var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();
var activity = new MainActivity();
activity.PerformCreate();
activity.PerformResume();

var window = (Window)activity.MauiWindow;
Page TopPage() => window.Page is NavigationPage navigationPage ? navigationPage.CurrentPage : window.Page;

// The start page seeds and migrates the database, then sets the fretboard page.
for (var waited = 0; TopPage()?.GetType().Name != "FretboardPage" && waited < 30000; waited += 50)
    await Task.Delay(50);
await Task.Delay(500);

var page = TopPage();
Console.WriteLine($"Page on top: {page?.GetType().Name}");
foreach (var element in ((IVisualTreeElement)page).GetVisualTreeDescendants())
{
    if (element is Label { IsVisible: true } label && !string.IsNullOrWhiteSpace(label.Text))
        Console.WriteLine($"  {label.Text}");
    else if (element is Button { IsVisible: true } button && !string.IsNullOrWhiteSpace(button.Text))
        Console.WriteLine($"  [{button.Text}]");
}

// A popup shows over the page as a child of the activity's decor view, after its content frame.
var decorView = (Android.Views.ViewGroup)activity.Window.DecorView;
if (decorView.ChildCount > 1 && decorView.GetChildAt(decorView.ChildCount - 1) is Microsoft.Maui.Platform.ContentViewGroup { CrossPlatformLayout: Page popup })
    Console.WriteLine($"Popup on top: {popup.GetType().Name}");

// The fretboard is drawn by its own Skia code on the stand-in canvas, at the size a landscape phone gives it.
var fretboard = ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<Fretboard>().FirstOrDefault();
if (fretboard is not null)
{
    var size = ((IView)fretboard).Measure(1000, 320);
    ((IView)fretboard).Arrange(new Rect(0, 0, Math.Max(size.Width, 1000), Math.Max(size.Height, 320)));
    var image = fretboard.LastImage;
    if (image is not null)
    {
        var path = Path.Combine(dataDirectory, "fretboard.png");
        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
        using (var file = File.Create(path))
            data.SaveTo(file);
        Console.WriteLine($"Fretboard drawn to {path} ({image.Width}x{image.Height})");
    }
}

activity.PerformPause();
