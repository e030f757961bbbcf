/*
 * Popup dialogs for messages, action lists, confirmations with one or two accept choices, text
 * sections and validated text entry. Each returns a Task that the caller awaits for the user's
 * answer. closeWhenClickedOutside defaults to true on every method.
 */
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IDialogsService
{
    Task ShowMessage(string title, string message, string buttonTitle = "OK", bool closeWhenClickedOutside = true);
    Task<T> ShowActionList<T>(IEnumerable<T> actions, bool closeWhenClickedOutside = true) where T : class;
    Task<bool> ShowConfirmation(string title, string message, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true);
    /// <summary>
    /// The result tells the two accept buttons apart from decline, using ConfirmationResult.
    /// </summary>
    Task<ConfirmationResult> ShowConfirmationWithTwoOptions(string title, string message, string accept1ButtonTitle, string accept2ButtonTitle, string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true);
    Task<bool> ShowFullscreenConfirmation(string title, string message, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", bool closeWhenClickedOutside = true, bool centerText = true);
    Task ShowTextSections(string title, IEnumerable<TextSection> textSections, string buttonTitle = "OK", bool closeWhenClickedOutside = true);
    /// <summary>
    /// Validators are ITextValidator objects, each checking text with Validate and carrying an
    /// ErrorMessage. The keyboard and validators parameters default to null.
    /// </summary>
    Task<string> ShowEntryPopup(string title, string text, string description = null, string acceptButtonTitle = "OK", string declineButtonTitle = "Cancel", Keyboard keyboard = null, IEnumerable<ITextValidator> validators = null, bool closeWhenClickedOutside = true);
}
