/*
 * Adapts LockCommand for two uses. LockDelayCommand and LockDelayCommand<T> only forward their
 * delegates to the base, with a delay that defaults to 250 instead of 0. LockCommand<T> turns
 * typed delegates into object-parameter delegates by casting each parameter.
 */
using System;

namespace GuitarFretboard.Miscellaneous;

public class LockDelayCommand : LockCommand
{
    /// <summary>
    /// The default sent to the base as delayBetweenTap when the caller gives none. The generic
    /// class keeps its own copy of the same value.
    /// </summary>
    private const int DefaultDelayBetweenTap = 250;

    public LockDelayCommand(Action<object> execute, int delayBetweenTap = DefaultDelayBetweenTap)
        : base(execute, delayBetweenTap)
    {
    }

    public LockDelayCommand(Action execute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute,
        delayBetweenTap)
    {
    }

    public LockDelayCommand(Action<object> execute, Func<object, bool> canExecute,
        int delayBetweenTap = DefaultDelayBetweenTap)
        : base(execute, canExecute, delayBetweenTap)
    {
    }

    public LockDelayCommand(Action execute, Func<bool> canExecute, int delayBetweenTap = DefaultDelayBetweenTap)
        : base(execute, canExecute, delayBetweenTap)
    {
    }
}

public class LockDelayCommand<T> : LockCommand<T>
{
    private const int DefaultDelayBetweenTap = 250;

    public LockDelayCommand(Action<T> execute, int delayBetweenTap = DefaultDelayBetweenTap) : base(
        execute, delayBetweenTap)

    {
    }

    public LockDelayCommand(Action<T> execute, Func<T, bool> canExecute, int delayBetweenTap = DefaultDelayBetweenTap)
        : base(execute, canExecute, delayBetweenTap)
    {
    }
}

public class LockCommand<T> : LockCommand
{
    /// <summary>
    /// The cast runs on every call. A parameter of another type throws InvalidCastException, and
    /// null throws when T is a value type.
    /// </summary>
    public LockCommand(Action<T> execute, int delayBetweenTap = 0) : base(o => execute((T)o), delayBetweenTap)
    {
    }

    public LockCommand(Action<T> execute, Func<T, bool> canExecute, int delayBetweenTap = 0)
        : base(o => execute((T)o), o => canExecute((T)o), delayBetweenTap)
    {
    }
}
