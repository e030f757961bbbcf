/*
 * Runs an action on the UI thread. If the caller is already on that thread, the action runs at
 * once. Otherwise it is queued on the application's dispatcher and Dispatch returns before it
 * runs.
 */
namespace GuitarFretboard.Services
{
    internal class UIThreadDispatcher : IUIThreadDispatcher
    {

        private readonly Application _application;

        public UIThreadDispatcher(IApplication application)
        {
            _application = (Application)application;
        }

        public void Dispatch(Action action)
        {
            if (_application.Dispatcher.IsDispatchRequired)
            {
                _application.Dispatcher.Dispatch(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
