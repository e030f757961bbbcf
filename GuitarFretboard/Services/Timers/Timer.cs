/*
 * Wraps a MAUI dispatcher timer behind ITimer, forwarding its interval, repeat flag, running state
 * and start and stop calls. Each dispatcher tick is re-raised as a parameterless Tick event
 * through the subscription made in the constructor.
 */
using System;
using Microsoft.Maui.Dispatching;

namespace GuitarFretboard.Services.Timers
{
    internal class Timer : ITimer
    {
        public Timer(IDispatcherTimer dispatcherTimer)
        {
            _dispatcherTimer = dispatcherTimer;
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
        }

        private IDispatcherTimer _dispatcherTimer;

        public event Action? Tick;


        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // With no subscribers the tick is dropped.
            Tick?.Invoke();
        }


        public TimeSpan Interval
        {
            get => _dispatcherTimer.Interval;
            set => _dispatcherTimer.Interval = value;
        }

        public bool IsRepeating
        {
            get => _dispatcherTimer.IsRepeating;
            set => _dispatcherTimer.IsRepeating = value;
        }

        public bool IsRunning => _dispatcherTimer.IsRunning;

        public void Start()
        {
            _dispatcherTimer.Start();
        }

        public void Stop()
        {
            _dispatcherTimer.Stop();
        }


    }
}
