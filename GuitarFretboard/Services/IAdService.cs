/*
 * Loads interstitial ads and shows them, raising events when a load succeeds or fails, and tracks
 * loading state.
 */
namespace GuitarFretboard.Services;

internal interface IAdService
{
    event Action InterstitialLoaded;
    event Action InterstitialLoadingFailed;

    bool IsLoading { get; }
    bool IsLoaded { get; }

    void LoadInterstitial();
    void ShowLoadedInterstitial();
    void CountLoadedInterstitialAsShown();
}
