using System.Diagnostics;

namespace GuitarFretboard.Helpers;

/// <summary>
/// Periodic timer on its own background thread. Ticks are scheduled from the start time, not from
/// the previous tick, so they do not drift; Elapsed is raised on that thread. Interval (in
/// milliseconds) may change while running and applies from the next tick.
/// </summary>
public class HighResolutionTimer
{
    private CancellationTokenSource _cancellation;

    public event EventHandler<HighResolutionTimerElapsedEventArgs> Elapsed;

    public double Interval { get; set; }

    public bool IsRunning => _cancellation != null;

    public void Start()
    {
        if (IsRunning)
            return;

        var cancellation = new CancellationTokenSource();
        _cancellation = cancellation;
        new Thread(() => Run(cancellation.Token)) { IsBackground = true, Priority = ThreadPriority.Highest }.Start();
    }

    /// <summary>
    /// May be called from an Elapsed handler; no tick is raised after it returns, except one
    /// already being raised.
    /// </summary>
    public void Stop()
    {
        _cancellation?.Cancel();
        _cancellation = null;
    }

    private void Run(CancellationToken token)
    {
        var stopwatch = Stopwatch.StartNew();
        var next = Interval;

        while (!token.IsCancellationRequested)
        {
            var remaining = next - stopwatch.Elapsed.TotalMilliseconds;

            // Sleeps until about a millisecond before the tick, then spins for precision.
            if (remaining > 1)
            {
                token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(remaining - 1));
                continue;
            }

            if (remaining > 0)
            {
                Thread.SpinWait(10);
                continue;
            }

            Elapsed?.Invoke(this, new HighResolutionTimerElapsedEventArgs());
            next += Interval;
        }
    }
}

public class HighResolutionTimerElapsedEventArgs : EventArgs
{
}
