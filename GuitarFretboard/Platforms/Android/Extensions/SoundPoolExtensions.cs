/*
 * Extension methods that drive an asset-backed SoundPool load cycle for a SoundHandler. Load opens
 * the asset descriptor and starts an asynchronous load. FinalizeLoad takes the load-complete event
 * arguments, releases the descriptor and records the result. UnLoad frees the pool slot only once
 * loading succeeded.
 */
using Android.Media;
using Microsoft.Maui.ApplicationModel;
using GuitarFretboard.Platforms.Android.Helpers;

namespace GuitarFretboard.Platforms.Android.Extensions;

internal static class SoundPoolExtensions
{
    public static void Load(this SoundPool soundPool, SoundHandler soundHandler)
    {
        soundHandler.IsLoading = true;
        try
        {
            // Releases any descriptor left from an earlier load; errors are swallowed so a stale
            // handle never blocks reloading.
            soundHandler.FileDescriptor?.Close();
            soundHandler.FileDescriptor?.Dispose();
        }
        catch { }
        soundHandler.FileDescriptor = Platform.AppContext.Assets!.OpenFd(soundHandler.SoundResource);
        // Loading is asynchronous, so IsLoading stays true until FinalizeLoad runs.
        soundHandler.SoundId = soundPool.Load(soundHandler.FileDescriptor, 0);
    }
    public static void FinalizeLoad(this SoundHandler soundHandler, SoundPool.LoadCompleteEventArgs e)
    {
        try
        {
            soundHandler.FileDescriptor?.Close();
            soundHandler.FileDescriptor?.Dispose();
            soundHandler.FileDescriptor = null!;
        }
        catch { }
        soundHandler.IsLoading = false;
        // A status of 0 means the load succeeded.
        soundHandler.IsLoaded = (e.Status == 0);
    }

    public static void UnLoad(this SoundPool soundPool, SoundHandler soundHandler)
    {
        if (soundHandler.IsLoaded)
        {
            soundPool.Unload(soundHandler.SoundId);
            soundHandler.IsLoaded = false;
        }
    }
}
