/*
 * Opens the app's rating page on the app store.
 */
namespace GuitarFretboard.Services;

public interface IRateService
{
    void RateOnAppStore();
}
