/*
 * Hands out timers built on the running application's dispatcher. The constructor needs the
 * injected IApplication to be an Application, or the cast throws. Each Create call wraps a fresh
 * dispatcher timer.
 */
using GuitarFretboard.Services.Timers;

namespace GuitarFretboard.Services.Timer
{
    using Timer = GuitarFretboard.Services.Timers.Timer;

    internal class TimerService : ITimerService
    {
        private readonly Application _application;

        public TimerService(IApplication application)
        {
            _application = (Application)application;
        }

        public ITimer Create()
        {
            return new Timer(_application.Dispatcher.CreateTimer());
        }
    }
}
