/*
 * Backs up and restores the app's database file and its shared-preference files through the
 * Android document picker. Backup and Restore each launch a picker intent and return a pending
 * task, which OnActivityResult completes when it is called with the activity's result. Backup
 * copies the database and the preference files named with the package prefix into a temporary
 * "zip" folder beside the app data folder, zips that folder into the chosen document, then deletes
 * it. Restore unpacks the chosen archive into the same folder and copies the database back. It
 * stages preference files under "_backup" names, then copies their values into the live
 * preferences. Only one operation can be pending at a time, because both share one completion
 * source.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using AndroidX.Preference;
using GuitarFretboard.Services;
using ICSharpCode.SharpZipLib.Zip;
using Xamarin.Essentials;

namespace GuitarFretboard.Droid.Services
{
    public class BackupService : IBackupService
    {
        /// <summary>
        /// Request codes tell OnActivityResult which picker produced the result.
        /// </summary>
        private const int BackupRequestCode = 1;
        private const int RestoreRequestCode = 2;

        /// <summary>
        /// Set when a picker is launched and reset to null once the result completes its task; null
        /// means no operation is pending.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource;

        public Task<bool> Backup()
        {
            // This is only the title suggested in the create-document picker; the user may change
            // it before saving.
            var fileName = $"Backup_{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fffffff", CultureInfo.InvariantCulture)}.zip";
            var intent = new Intent(Intent.ActionCreateDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("application/zip");
            intent.PutExtra(Intent.ExtraTitle, fileName);

            // Created before launching the picker so that it already exists when OnActivityResult
            // runs later.
            _taskCompletionSource = new TaskCompletionSource<bool>();
            Platform.CurrentActivity.StartActivityForResult(intent, BackupRequestCode);

            return _taskCompletionSource.Task;
        }

        public Task<bool> Restore()
        {
            var intent = new Intent(Intent.ActionOpenDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("application/zip");

            _taskCompletionSource = new TaskCompletionSource<bool>();
            Platform.CurrentActivity.StartActivityForResult(intent, RestoreRequestCode);

            return _taskCompletionSource.Task;
        }

        public void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent resultdata)
        {
            // A result with nothing pending is ignored.
            if (_taskCompletionSource is null)
            {
                return;
            }

            if (requestCode == BackupRequestCode)
            {
                if (resultCode == Android.App.Result.Ok)
                {
                    var appDataDirectory = FileSystem.AppDataDirectory;
                    // The app data folder's own name is reused as a subfolder in the archive, so
                    // Restore finds the database at zip/<that name>/<database file name>.
                    var filesDirectoryName = new DirectoryInfo(appDataDirectory).Name;
                    var databaseZipPath = GuitarFretboard.Services.DatabaseService.DatabasePath;
                    // The parent of the app data folder contains shared_prefs, which is why the
                    // staging folder is created there as well.
                    var applicationDirectory = Directory.GetParent(appDataDirectory).FullName;
                    var zipDirectory = Path.Combine(applicationDirectory, "zip");
                    if (!Directory.Exists(zipDirectory))
                    {
                        Directory.CreateDirectory(zipDirectory);
                    }
                    var filesDirectoryZip = Path.Combine(zipDirectory, filesDirectoryName);
                    if (!Directory.Exists(filesDirectoryZip))
                    {
                        Directory.CreateDirectory(filesDirectoryZip);
                    }
                    var sharedPrefsDirectoryZip = Path.Combine(zipDirectory, "shared_prefs");
                    if (!Directory.Exists(sharedPrefsDirectoryZip))
                    {
                        Directory.CreateDirectory(sharedPrefsDirectoryZip);
                    }

                    var preferences = Directory.EnumerateFiles(Path.Combine(applicationDirectory, "shared_prefs"));
                    // Only preference files whose names begin with the package name are copied;
                    // other files in shared_prefs are left out.
                    var preferencesToZip = preferences.Where(x => Path.GetFileName(x).StartsWith(Platform.AppContext.PackageName)).ToList();

                    File.Copy(databaseZipPath, Path.Combine(filesDirectoryZip, Path.GetFileName(databaseZipPath)), true);
                    foreach (var preference in preferencesToZip)
                    {
                        // Inserts "_backup" before the extension, so name.xml becomes
                        // name_backup.xml. Restore selects and renames files by this suffix.
                        var fileName = Path.GetFileNameWithoutExtension(preference) + "_backup" + Path.GetExtension(preference);
                        File.Copy(preference, Path.Combine(sharedPrefsDirectoryZip, fileName), true);
                    }

                    try
                    {
                        // resultdata.Data is the URI of the document the user just created.
                        using var os = Platform.AppContext.ContentResolver.OpenOutputStream(resultdata.Data);
                        var zipper = new FastZip();
                        zipper.CreateZip(os, zipDirectory, true, null, null);
                    }
                    catch (Exception ex)
                    {
                        // The task fails with the exception; the finally block still removes the
                        // staging folder.
                        _taskCompletionSource.SetException(ex);
                        _taskCompletionSource = null;
                        return;
                    }
                    finally
                    {
                        // Runs after both success and failure, so no staging copy of the database
                        // or preferences is left behind.
                        Directory.Delete(zipDirectory, true);
                    }

                    _taskCompletionSource.SetResult(true);
                    _taskCompletionSource = null;
                }
                else
                {
                    // On cancel or failure, a document that the picker returned a URI for is
                    // deleted, so no empty file remains.
                    if (resultdata != null && resultdata.Data != null)
                    {
                        DocumentsContract.DeleteDocument(Platform.AppContext.ContentResolver, resultdata.Data);
                    }
                    _taskCompletionSource.SetResult(false);
                    _taskCompletionSource = null;
                }
            }
            else if (requestCode == RestoreRequestCode)
            {
                if (resultCode == Android.App.Result.Ok)
                {
                    var appDataDirectory = FileSystem.AppDataDirectory;
                    var filesDirectoryName = new DirectoryInfo(appDataDirectory).Name;
                    var applicationDirectory = Directory.GetParent(appDataDirectory).FullName;
                    var zipDirectory = Path.Combine(applicationDirectory, "zip");

                    try
                    {
                        using (var inputStream = Platform.AppContext.ContentResolver.OpenInputStream(resultdata.Data))
                        {
                            var zipper = new FastZip();
                            // Overwrites any existing files and restores entry timestamps. FastZip
                            // is given ownership of the input stream, and parent-directory
                            // traversal in entry paths is not allowed.
                            zipper.ExtractZip(inputStream, zipDirectory, FastZip.Overwrite.Always, null, null, null, true, true, false);
                        }

                        var databaseFileName = Path.GetFileName(GuitarFretboard.Services.DatabaseService.DatabasePath);
                        var databaseFromZip = Path.Combine(zipDirectory, filesDirectoryName, databaseFileName);
                        // Either part may be missing from an archive; each part is restored only
                        // when it is present.
                        if (File.Exists(databaseFromZip))
                        {
                            File.Copy(databaseFromZip, Path.Combine(appDataDirectory, databaseFileName), true);
                        }

                        var sharedPrefsFromZip = Path.Combine(zipDirectory, "shared_prefs");
                        if (Directory.Exists(sharedPrefsFromZip))
                        {
                            var sharedPrefsDirectory = Path.Combine(applicationDirectory, "shared_prefs");
                            Directory.CreateDirectory(sharedPrefsDirectory);
                            var backupPreferences = Directory.EnumerateFiles(sharedPrefsFromZip)
                                .Where(x => Path.GetFileName(x).EndsWith("_backup.xml")).ToList();
                            foreach (var backupPreference in backupPreferences)
                            {
                                // The files keep their _backup names here; their values are merged
                                // into the live preferences after the try block.
                                File.Copy(backupPreference, Path.Combine(sharedPrefsDirectory, Path.GetFileName(backupPreference)), true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskCompletionSource.SetException(ex);
                        _taskCompletionSource = null;
                        return;
                    }
                    finally
                    {
                        // The folder may not exist if opening the stream or extracting failed
                        // before anything was written.
                        if (Directory.Exists(zipDirectory))
                        {
                            Directory.Delete(zipDirectory, true);
                        }
                    }

                    // Picks up every staged _backup file in the live shared_prefs folder, merges
                    // it and deletes it.
                    var userDefaults = Directory.EnumerateFiles(Path.Combine(applicationDirectory, "shared_prefs"))
                        .Where(x => x.EndsWith("_backup.xml")).ToList();
                    foreach (var item in userDefaults)
                    {
                        var backupUserDefaultsName = Path.GetFileNameWithoutExtension(item);
                        // Cuts the name at the first "_backup", so name_backup gives the live
                        // store name.
                        var userDefaultsName = backupUserDefaultsName.Substring(0, backupUserDefaultsName.IndexOf("_backup"));

                        // Values reach the live store through the preferences API rather than by
                        // overwriting its XML file.
                        var backupSharedPreferences = GetSharedPreferences(backupUserDefaultsName);
                        var sharedPreferences = GetSharedPreferences(userDefaultsName);

                        DuplicateUserDefaults(backupSharedPreferences, sharedPreferences);

                        File.Delete(item);
                    }

                    _taskCompletionSource.SetResult(true);
                    _taskCompletionSource = null;
                }
                else
                {
                    _taskCompletionSource.SetResult(false);
                    _taskCompletionSource = null;
                }
            }
        }

        private ISharedPreferences GetSharedPreferences(string name)
        {
            // The package name maps to the default preferences store; any other name opens a
            // private store with that name.
            if (name == Platform.AppContext.PackageName)
            {
                return PreferenceManager.GetDefaultSharedPreferences(Platform.AppContext);
            }
            return Platform.AppContext.GetSharedPreferences(name, FileCreationMode.Private);
        }

        /// <summary>
        /// Writes each source entry onto the destination. Keys that exist only in the destination
        /// are kept. Values of types other than the five handled below, such as string sets, are
        /// not copied.
        /// </summary>
        private void DuplicateUserDefaults(ISharedPreferences source, ISharedPreferences destination)
        {
            var sourceDict = source.All;
            using var editor = destination.Edit();
            foreach (var item in sourceDict)
            {
                switch (item.Value)
                {
                    case int integer:
                        editor.PutInt(item.Key, integer);
                        break;
                    case bool boolean:
                        editor.PutBoolean(item.Key, boolean);
                        break;
                    case long longNumber:
                        editor.PutLong(item.Key, longNumber);
                        break;
                    case float floatNumber:
                        editor.PutFloat(item.Key, floatNumber);
                        break;
                    case string stringValue:
                        editor.PutString(item.Key, stringValue);
                        break;
                }
            }
            // Apply commits the changes in memory and writes them to disk asynchronously.
            editor.Apply();
        }
    }
}
