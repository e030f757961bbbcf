namespace GuitarFretboard.Handlers;

/// <summary>
/// Called once from MauiProgram before the app is built to customise every ScrollView's native
/// view. The customisations are for the Android scroll view; plain net10.0 has no native view for
/// a ScrollViewHandler mapping to change, so there is nothing to append here.
/// </summary>
public static class CustomScrollViewHandler
{
	public static void Initialize()
	{
	}
}
