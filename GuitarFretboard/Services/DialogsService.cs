using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services.Navigation;
using Microsoft.Maui;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GuitarFretboard.Services
{
    /// <summary>
    /// Every popup is opened by navigation name and returns its result through the
    /// TaskCompletionSource passed under the "taskCompletionSource" key, so each popup must
    /// complete that source or the awaiting call never returns.
    /// </summary>
    class DialogsService : IDialogsService
    {
        private readonly INavigationService _navigationService;

        public DialogsService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Show message popup
        /// </summary>
        /// <param name="title">Title of message</param>
        /// <param name="message">Content of message</param>
        /// <param name="buttonTitle">Text in title of button (OK by default)</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        public async Task ShowMessage(string title, string message, string buttonTitle = "OK", bool closeWhenClickedOutside = true)
        {
            // The bool result is ignored; awaiting it only keeps the caller waiting until the
            // popup completes the source.
            var tcs = new TaskCompletionSource<bool>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "message", message },
                { "buttonTitle", buttonTitle },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            // NavigateAsync returns once the popup is shown, so the second await is what waits for
            // the user.
            await _navigationService.NavigateAsync("MessagePopup", navParameters);
            await tcs.Task;
        }

        /// <summary>
        /// Show popup with list of actions (as buttons)
        /// </summary>
        /// <typeparam name="T">Type of actions</typeparam>
        /// <param name="actions">List of actions</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        /// <returns>Null if user have clicked outside and closing is allowed or action that has been clicked</returns>
        public async Task<T> ShowActionList<T>(IEnumerable<T> actions, bool closeWhenClickedOutside) where T : class
        {
            // The source is typed as object because the popup cannot know T; the result is cast
            // back below.
            var tcs = new TaskCompletionSource<object>();

            var navParameters = new NavigationParameters
            {
                { "actions", actions },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            await _navigationService.NavigateAsync("ActionListPopup", navParameters);
            // A result that is not a T becomes null through the as cast, the same as a close from
            // outside.
            return await tcs.Task as T;
        }

        /// <summary>
        /// Show popup with confirmation
        /// </summary>
        /// <param name="title">Title of message</param>
        /// <param name="message">Content of message</param>
        /// <param name="acceptButtonTitle">Title of accept button</param>
        /// /// <param name="declineButtonTitle">Title of decline button</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        /// <param name="centerText">Should align text to center</param> 
        /// <returns>True if accepted, false if declined</returns>
        public async Task<bool> ShowConfirmation(string title, string message, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true)
        {
            // Resolves to true for accept and false for decline.
            var tcs = new TaskCompletionSource<bool>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "message", message },
                { "acceptButtonTitle", acceptButtonTitle },
                { "declineButtonTitle", declineButtonTitle },
                { "centerText", centerText },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            await _navigationService.NavigateAsync("ConfirmationPopup", navParameters);

            return await tcs.Task;
        }

        /// <summary>
        /// Show popup with confirmation with two confirm options
        /// </summary>
        /// <param name="title">Title of message</param>
        /// <param name="message">Content of message</param>
        /// <param name="accept1ButtonTitle">Title of accept button 1</param>
        /// <param name="accept2ButtonTitle">Title of accept button 2</param>
        /// <param name="declineButtonTitle">Title of decline button</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        /// <param name="centerText">Should align text to center</param>
        /// <returns></returns>
        public async Task<ConfirmationResult> ShowConfirmationWithTwoOptions(string title, string message, string accept1ButtonTitle, string accept2ButtonTitle, string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true)
        {
            // The popup must complete this source with a ConfirmationResult, unlike the bool
            // sources used by the other confirmations.
            var tcs = new TaskCompletionSource<ConfirmationResult>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "message", message },
                { "accept1ButtonTitle", accept1ButtonTitle },
                { "accept2ButtonTitle", accept2ButtonTitle },
                { "declineButtonTitle", declineButtonTitle },
                { "centerText", centerText },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            await _navigationService.NavigateAsync("ConfirmationWithTwoOptionsPopup", navParameters);

            return await tcs.Task;
        }

        /// <summary>
        /// Show popup with confirmation fullscreen (without padding of screen)
        /// </summary>
        /// <param name="title">Title of message</param>
        /// <param name="message">Content of message</param>
        /// <param name="acceptButtonTitle">Title of accept button</param>
        /// /// <param name="declineButtonTitle">Title of decline button</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        /// <param name="centerText">Should align text to center</param> 
        /// <returns>True if accepted, false if declined</returns>
        public async Task<bool> ShowFullscreenConfirmation(string title, string message, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true)
        {
            // Same parameter keys as ShowConfirmation; only the navigation name gives the
            // fullscreen layout.
            var tcs = new TaskCompletionSource<bool>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "message", message },
                { "acceptButtonTitle", acceptButtonTitle },
                { "declineButtonTitle", declineButtonTitle },
                { "centerText", centerText },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            await _navigationService.NavigateAsync("FullscreenConfirmationPopup", navParameters);

            return await tcs.Task;
        }

        /// <summary>
        /// Show message popup with multiple sections where you may change bold text (if you want to underline text, use underline html tag and change bold options)
        /// </summary>
        /// <param name="title">Title of message</param>
        /// <param name="textSections">List of sections to show</param>
        /// <param name="buttonTitle">Text in title of button (OK by default)</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        public async Task ShowTextSections(string title, IEnumerable<TextSection> textSections, string buttonTitle = "OK", bool closeWhenClickedOutside = true)
        {
            // The bool result is ignored; the await only waits for the popup to close.
            var tcs = new TaskCompletionSource<bool>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "textSections", textSections },
                { "buttonTitle", buttonTitle },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            await _navigationService.NavigateAsync("TextSectionsPopup", navParameters);
            await tcs.Task;
        }

        /// <summary>
        /// Show popup with entry for user typed text
        /// </summary>
        /// <param name="title">Title of popup</param>
        /// <param name="text">Text in entry</param>
        /// <param name="description">Description of popup</param>
        /// <param name="acceptButtonTitle">Title of accept button</param>
        /// <param name="declineButtonTitle">Title of decline button</param>
        /// <param name="keyboard">Keyboard type</param>
        /// <param name="validators">List of validators to validate user input</param>
        /// <param name="closeWhenClickedOutside">Should close when clicked outside popup</param>
        /// <returns>Typed text or null if user have clicked outside and clicking outside close is allowed</returns>
        public async Task<string> ShowEntryPopup(string title, string text, string description = null, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", Keyboard keyboard = null, IEnumerable<ITextValidator> validators = null, bool closeWhenClickedOutside = true)
        {
            // Resolves to the typed text, or to null when closing from outside is allowed and
            // used.
            var tcs = new TaskCompletionSource<string>();

            var navParameters = new NavigationParameters
            {
                { "title", title },
                { "text", text },
                { "description", description },
                { "acceptButtonTitle", acceptButtonTitle },
                { "declineButtonTitle", declineButtonTitle },
                { "closeWhenClickedOutside", closeWhenClickedOutside },
                { "taskCompletionSource", tcs }
            };

            // The key is added only when a keyboard is given, so the popup has to treat a missing
            // key as its default keyboard.
            if (keyboard != null)
            {
                navParameters.Add("keyboard", keyboard);
            }

            // Left out entirely when null, so the popup must handle the absence of the
            // "validators" key.
            if (validators != null)
            {
                navParameters.Add("validators", validators);
            }

            await _navigationService.NavigateAsync("EntryPopup", navParameters);
            return await tcs.Task;
        }
    }
}
