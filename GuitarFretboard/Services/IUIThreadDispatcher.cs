/*
 * Declares a single Dispatch method taking an Action and returning nothing.
 */
namespace GuitarFretboard.Services
{
    internal interface IUIThreadDispatcher
    {
        void Dispatch(Action action);
    }
}
