using Android.Media;

namespace GuitarFretboard.Platforms.Android.Helpers;

/// <summary>
/// The one SoundPool the note player and the metronome share, built for media playback.
/// </summary>
internal class AudioService
{
    public static AudioService Instance { get; } = new AudioService();

    public SoundPool SoundPool { get; }

    private AudioService()
    {
        var audioAttributes = new AudioAttributes.Builder()
            .SetUsage(AudioUsageKind.Media)
            .SetContentType(AudioContentType.Music)
            .Build();

        SoundPool = new SoundPool.Builder()
            .SetMaxStreams(10)
            .SetAudioAttributes(audioAttributes)
            .Build();
    }
}
