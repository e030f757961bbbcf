/*
 * Per-sound state shared with the SoundPool extensions, including the descriptor that is held open
 * only during loading.
 */
using Android.Content.Res;

namespace GuitarFretboard.Platforms.Android.Helpers;

internal class SoundHandler
{
    public string SoundResource { get; set; }
    public int SoundId { get; set; }
    public bool IsLoaded { get; set; }
    public bool IsLoading { get; set; }
    public AssetFileDescriptor FileDescriptor { get; set; } = null!;
}
