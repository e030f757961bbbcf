/*
 * Wraps an action in an ICommand that drops taps arriving while the action is still running or
 * within a set delay after it finished. The constructors turn parameterless actions and predicates
 * into the object-taking forms, and all of them lead into the three-argument one. Execute sets
 * _isLocked around the synchronous call and, in a finally, sets _unlockTime even if the action
 * throws.
 */
using System;
using System.Windows.Input;

namespace GuitarFretboard.Miscellaneous;

/// <summary>
/// Command that ignores a tap while it is still running and any tap within delayBetweenTap
/// milliseconds after the last run ended.
/// </summary>
public class LockCommand : ICommand
{
    private readonly Action<object> _execute;
    private readonly Func<object, bool> _canExecute;
    private readonly int _delayBetweenTap;
    private bool _isLocked;
    private DateTime _unlockTime;

    public LockCommand(Action<object> execute, int delayBetweenTap = 0) : this(execute, null, delayBetweenTap)
    {
    }

    public LockCommand(Action execute, int delayBetweenTap = 0) : this(_ => execute(), null, delayBetweenTap)
    {
    }

    public LockCommand(Action<object> execute, Func<object, bool> canExecute, int delayBetweenTap = 0)
    {
        _execute = execute;
        _canExecute = canExecute;
        _delayBetweenTap = delayBetweenTap;
    }

    public LockCommand(Action execute, Func<bool> canExecute, int delayBetweenTap = 0)
        : this(_ => execute(), _ => canExecute(), delayBetweenTap)
    {
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

    public void Execute(object parameter)
    {
        if (_isLocked || DateTime.UtcNow < _unlockTime)
            return;

        _isLocked = true;
        try
        {
            _execute(parameter);
        }
        finally
        {
            // The delay counts from the end of the run: with delayBetweenTap 500, a run ending at
            // time t lets the next tap through only from t + 500 ms.
            _unlockTime = DateTime.UtcNow.AddMilliseconds(_delayBetweenTap);
            _isLocked = false;
        }
    }
}
