/*
 * Holds a fixed list of release notes in ascending version order and returns those newer than a
 * given version, newest first. Versions are compared with Version's ordering, where an unset
 * component sorts below any number. So passing Version("1.0") returns 1.0.6 and then 1.0.4, while
 * passing Version("1.0.4") returns only 1.0.6.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal class WhatsNewService : IWhatsNewService
    {
        /// <summary>
        /// The entries must stay in ascending version order, because GetWhatsNewSinceVersion
        /// reverses the list to put the newest first.
        /// </summary>
        private readonly IEnumerable<WhatsNewInVersion> _versionsDescriptions = new List<WhatsNewInVersion>
        {
            new WhatsNewInVersion
            {
                Version = new Version("0.6"),
                Description = @"Train your memory and ear using Fretboard/Ear trainer. Go to Menu -> Trainer to train.

Customize Note and interval names in the Settings.

Backup and restore feature to migrate to a different device was added in the Settings.",
            },
            new WhatsNewInVersion
            {
                Version = new Version("1.0.4"),
                Description = @"Dear users.

I know about crashes at startup (if you got one), it may crash after this popup. I am working on fixing it. I released a big update to support correct enharmonics for notes and intervals and it went not well as you can see yourself.

You can fix the problems by cleaning app data via Android settings and then reinstalling the app.

Sorry to say this but using that fix will wipe off all the settings and everything custom you added into the app because everything is stored locally since there is no server and user accounts to authenticate users in the app to store it on the server.

If you want to try your luck and don't want to lose the data just watch out for new updates of the app which I release as soon as I fix something (it may be one thing or a few, new updates will be released frequently until everything is stable again), there is a chance update will help but there is no guarantee.",
            },
            new WhatsNewInVersion
            {
                Version = new Version("1.0.6"),
                Description = @"Now you can have uneven spaces betwen frets like on a real guitar.

To enable it go to Menu -> Settings and turn off ""Even spacing between frets"" toggle.

Optionally you can change koefficient to control proportions. Increment in 5-10 steps to see the difference. That setting isn't very sensitive.",
            },
        };

        public IEnumerable<WhatsNewInVersion> GetWhatsNewSinceVersion(Version version)
        {
            // The comparison is strictly greater, so the version the user already has is not shown
            // again. The result is copied with ToList, giving the caller its own list.
            return _versionsDescriptions.Where(x => x.Version > version).Reverse().ToList();
        }
    }
}
