/*
 * Runs an async delegate from a tap, dropping repeat taps while it runs and for delayBetweenTap
 * milliseconds after it ends. IsRunning is set through BindableBase's SetProperty.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Miscellaneous;

/// <summary>
/// Async command that ignores taps while its task runs (IsRunning) and within delayBetweenTap
/// milliseconds after it ended.
/// </summary>
public class LockAsyncCommand : BindableBase, ICommand
{
    private readonly Func<object, Task> _execute;
    private readonly Func<object, bool>? _canExecute;
    private readonly int _delayBetweenTap;
    private bool _isRunning;
    /// <summary>
    /// Starts at DateTime's default, the earliest value, so the first tap is never blocked by it.
    /// </summary>
    private DateTime _unlockTime;

    public LockAsyncCommand(Func<object, Task> execute, int delayBetweenTap = 0) : this(execute, null, delayBetweenTap)
    {
    }

    public LockAsyncCommand(Func<Task> execute, int delayBetweenTap = 0) : this(_ => execute(), null, delayBetweenTap)
    {
    }

    public LockAsyncCommand(Func<object, Task> execute, Func<object, bool>? canExecute, int delayBetweenTap = 0)
    {
        _execute = execute;
        _canExecute = canExecute;
        _delayBetweenTap = delayBetweenTap;
    }

    public LockAsyncCommand(Func<Task> execute, Func<bool>? canExecute, int delayBetweenTap = 0)
        : this(_ => execute(), canExecute == null ? null : _ => canExecute(), delayBetweenTap)
    {
    }

    public event EventHandler? CanExecuteChanged;

    public bool IsRunning
    {
        get => _isRunning;
        private set => SetProperty(ref _isRunning, value);
    }

    /// <summary>
    /// Only asks the delegate, or gives true without one; Execute does its own locking and does not
    /// call this.
    /// </summary>
    public bool CanExecute(object? parameter) => _canExecute?.Invoke(parameter) ?? true;

    public async void Execute(object? parameter)
    {
        if (IsRunning || DateTime.UtcNow < _unlockTime)
            return;

        IsRunning = true;
        try
        {
            await _execute(parameter);
        }
        finally
        {
            // Set in finally, so a failing task still releases the lock: with delay 500 and a task
            // ending at t, taps are dropped until t + 500 ms.
            _unlockTime = DateTime.UtcNow.AddMilliseconds(_delayBetweenTap);
            IsRunning = false;
        }
    }
}
