/*
 * Thin constructor variants of LockAsyncCommand that only choose arguments for its base. The delay
 * variants make the tap delay default to DefaultDelayBetweenTap instead of 0. The generic command
 * wraps typed delegates in object-based lambdas that cast the parameter to T.
 */
using System;
using System.Threading.Tasks;

namespace GuitarFretboard.Miscellaneous
{
    public class LockDelayAsyncCommand : LockAsyncCommand
    {
        /// <summary>
        /// The value passed on as delayBetweenTap when a caller gives none; the non-delay generic
        /// command defaults to 0 instead.
        /// </summary>
        private const int DefaultDelayBetweenTap = 250;

        public LockDelayAsyncCommand(Func<object, Task> execute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, delayBetweenTap)
        {
        }

        public LockDelayAsyncCommand(Func<Task> execute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, delayBetweenTap)
        {
        }

        public LockDelayAsyncCommand(Func<object, Task> execute, Func<object, bool>? canExecute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, canExecute, delayBetweenTap)
        {
        }

        public LockDelayAsyncCommand(Func<Task> execute, Func<bool>? canExecute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, canExecute, delayBetweenTap)
        {
        }
    }

    public class LockDelayAsyncCommand<T> : LockAsyncCommand<T>
    {
        /// <summary>
        /// Repeated here rather than shared, so both delay classes default to the same 250 on their
        /// own.
        /// </summary>
        private const int DefaultDelayBetweenTap = 250;

        public LockDelayAsyncCommand(Func<T, Task> execute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, delayBetweenTap)
        {
        }

        public LockDelayAsyncCommand(Func<T, Task> execute, Func<T, bool>? canExecute, int delayBetweenTap = DefaultDelayBetweenTap) : base(execute, canExecute, delayBetweenTap)
        {
        }
    }

    public class LockAsyncCommand<T> : LockAsyncCommand
    {
        public LockAsyncCommand(Func<T, Task> execute, int delayBetweenTap = 0)
            : base(o => execute((T)o), delayBetweenTap)
        {
        }

        public LockAsyncCommand(Func<T, Task> execute, Func<T, bool>? canExecute, int delayBetweenTap = 0)
            : base(o => execute((T)o), canExecute == null ? null : o => canExecute((T)o), delayBetweenTap)
        {
        }
    }
}
