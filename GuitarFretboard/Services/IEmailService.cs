/*
 * Sends an email with a subject and body to a list of recipients.
 */
namespace GuitarFretboard.Services;

internal interface IEmailService
{
    Task SendEmail(string subject, string body, IEnumerable<string> recipients);
}
