/*
 * Opens the platform email composer with a prefilled plain-text message; recipients is enumerated
 * into a list, so it must not be null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MC = Microsoft.Maui.ApplicationModel.Communication;

namespace GuitarFretboard.Services
{
    class EmailService : IEmailService
    {
        public async Task SendEmail(string subject, string body, IEnumerable<string> recipients)
        {
            await MC.Email.ComposeAsync(new MC.EmailMessage()
            {
                Subject = subject,
                Body = body,
                To = recipients.ToList(),
                BodyFormat = MC.EmailBodyFormat.PlainText
            });
        }
    }
}
