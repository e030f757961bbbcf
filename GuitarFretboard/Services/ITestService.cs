/*
 * Declares a single parameterless DoSomething operation returning nothing.
 */
namespace GuitarFretboard.Services
{
    internal interface ITestService
    {
        void DoSomething();
    }
}
