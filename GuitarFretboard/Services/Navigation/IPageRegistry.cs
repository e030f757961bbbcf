/*
 * Declares a registry mapping string keys to page or popup types and optional view-model types,
 * plus the start page key and whether that page is wrapped in a navigation page.
 */
namespace GuitarFretboard.Services.Navigation;

public interface IPageRegistry
{
    string StartPageKey { get; set; }

    bool WrapStartPageIntoNavigationPage { get; set; }

    void RegisterForNavigation<TPage, TViewModel>(string key) where TPage : Page where TViewModel : class;

    /// <summary>
    /// Overloads without a key leave choosing the key to the implementation; constraints require a
    /// Page subclass and a reference-type view model.
    /// </summary>
    void RegisterForNavigation<TPage, TViewModel>() where TPage : Page where TViewModel : class;

    void RegisterForNavigation<TPage>(string key) where TPage : Page;

    void RegisterForNavigation<TPage>() where TPage : Page;

    Type GetPageType(string key);

    Type GetViewModelType(string key);

    Type GetViewModelType(Type pageType);

    // Popups

    void RegisterPopupForNavigation<TPopup, TViewModel>(string key) where TPopup : PopupPage where TViewModel : class;

    void RegisterPopupForNavigation<TPopup>(string key) where TPopup : PopupPage;

    Type GetPopupType(string key);

    Type GetPopupViewModelType(string key);

    bool IsKeyRegistered(string key);

    bool IsKeyForPageRegistered(string key);

    bool IsKeyForPopupRegistered(string key);
}
