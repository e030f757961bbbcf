/*
 * Reports whether an internet connection is currently available.
 */
namespace GuitarFretboard.Services;

internal interface IConnectivityService
{
    bool HasInternetConnection { get; }
}
