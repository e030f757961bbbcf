// Stands in for Android.Media (Mono.Android): a SoundPool that loads asset files by path and records every play in SoundPool.Plays.
using Android.Content.Res;

namespace Android.Media;

public enum Stream
{
	Music = 3
}

public class SoundPool
{
	public record PlayedSound(int SampleId, string FilePath, DateTime Time);

	/// <summary>Every successful Play of every pool, in order (the stand-in's record; lock it while reading from another thread).</summary>
	public static List<PlayedSound> Plays { get; } = new();

	private readonly object _lock = new();
	private readonly Dictionary<int, string> _samples = new();
	private readonly Queue<int> _pendingLoads = new();
	private readonly System.Threading.Timer _loadTimer;
	private int _lastSampleId;
	private int _lastStreamId;

	private SoundPool()
	{
		_loadTimer = new System.Threading.Timer(_ => { lock (_lock) CompleteLoads(); });
	}

	public event EventHandler<LoadCompleteEventArgs> LoadComplete;

	public int Load(AssetFileDescriptor afd, int priority)
	{
		lock (_lock)
		{
			CompleteLoads();
			var sampleId = ++_lastSampleId;
			_samples[sampleId] = afd.FilePath;
			_pendingLoads.Enqueue(sampleId);
			_loadTimer.Change(20, Timeout.Infinite);
			return sampleId;
		}
	}

	/// <summary>Returns 0, as Android does, for a sample that is not loaded.</summary>
	public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
	{
		lock (_lock)
		{
			CompleteLoads();
			if (!_samples.TryGetValue(soundID, out var filePath))
				return 0;
			lock (Plays)
				Plays.Add(new PlayedSound(soundID, filePath, DateTime.UtcNow));
			return ++_lastStreamId;
		}
	}

	public bool Unload(int soundID)
	{
		lock (_lock)
		{
			CompleteLoads();
			return _samples.Remove(soundID);
		}
	}

	// Android reports a load later on another thread; here it is reported at the pool's next call, or 20 ms after the
	// last load, so the caller has stored the returned sample id before the event.
	private void CompleteLoads()
	{
		while (_pendingLoads.TryDequeue(out var sampleId))
			LoadComplete?.Invoke(this, new LoadCompleteEventArgs(sampleId, 0));
	}

	public class LoadCompleteEventArgs : EventArgs
	{
		public LoadCompleteEventArgs(int sampleId, int status)
		{
			SampleId = sampleId;
			Status = status;
		}

		public int SampleId { get; }
		public int Status { get; }
	}

	public class Builder
	{
		public Builder SetMaxStreams(int maxStreams) => this;

		public Builder SetAudioAttributes(AudioAttributes attributes) => this;

		public SoundPool Build() => new();
	}
}

public class AudioAttributes
{
	public class Builder
	{
		public Builder SetUsage(AudioUsageKind usage) => this;

		public Builder SetContentType(AudioContentType contentType) => this;

		public AudioAttributes Build() => new();
	}
}

public enum AudioUsageKind
{
	Media = 1,
}

public enum AudioContentType
{
	Music = 2,
}
