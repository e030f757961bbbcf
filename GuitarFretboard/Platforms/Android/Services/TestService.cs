/*
 * Android implementation of ITestService whose only method throws NotImplementedException.
 */
using GuitarFretboard.Services;
using System;

namespace GuitarFretboard.Platforms.Android.Services;
public class TestService : ITestService
{
    public void DoSomething()
    {
        throw new NotImplementedException();
    }
}
