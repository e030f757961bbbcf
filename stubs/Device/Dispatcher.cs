// Stands in for MAUI's platform dispatcher: Dispatch runs inline, delays and timers run on System.Threading timers.
using Microsoft.Maui.Dispatching;

namespace GuitarFretboard.Stubs;

internal class StubDispatcherProvider : IDispatcherProvider
{
	private static readonly StubDispatcher _dispatcher = new();

	public IDispatcher GetForCurrentThread() => _dispatcher;
}

internal class StubDispatcher : IDispatcher
{
	public bool IsDispatchRequired => false;

	/// <summary>
	/// Runs the action at once on the calling thread and returns true, where MAUI's Android
	/// dispatcher posts it to the main looper to run later.
	/// </summary>
	public bool Dispatch(Action action)
	{
		action();
		return true;
	}

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		Task.Delay(delay).ContinueWith(_ => action());
		return true;
	}

	public IDispatcherTimer CreateTimer() => new StubDispatcherTimer();
}

internal class StubDispatcherTimer : IDispatcherTimer
{
	private readonly Timer _timer;

	public StubDispatcherTimer()
	{
		_timer = new Timer(_ => OnTick());
	}

	public TimeSpan Interval { get; set; }
	public bool IsRepeating { get; set; } = true;
	public bool IsRunning { get; private set; }

	public event EventHandler Tick;

	public void Start()
	{
		if (IsRunning)
			return;
		IsRunning = true;
		_timer.Change(Interval, Timeout.InfiniteTimeSpan);
	}

	public void Stop()
	{
		IsRunning = false;
		_timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
	}

	private void OnTick()
	{
		if (!IsRunning)
			return;
		if (!IsRepeating)
			IsRunning = false;
		Tick?.Invoke(this, EventArgs.Empty);
		// Rearmed after each tick, as Android's timer is, so ticks never overlap.
		if (IsRunning)
			_timer.Change(Interval, Timeout.InfiniteTimeSpan);
	}
}
