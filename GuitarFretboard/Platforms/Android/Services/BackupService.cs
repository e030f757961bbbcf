/*
 * Backs up and restores the app's database file and package-named shared preferences as a zip file
 * picked through the Android document picker. Backup and Restore each start a picker activity and
 * return the task of a stored TaskCompletionSource. OnActivityResult, keyed by request code, does
 * the file work and completes that task with true, with false on cancel, or with the exception
 * thrown. Backup stages copies in a temporary 'zip' folder beside the app data folder, streams
 * that folder as a zip into the chosen document and deletes the staging folder. Restore unpacks
 * the zip over the parent of the app data folder, then copies each '_backup' preferences file into
 * its live preferences through the SharedPreferences API and deletes the copy.
 */
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Runtime;
using GuitarFretboard.Services;
using ICSharpCode.SharpZipLib.Zip;

namespace GuitarFretboard.Platforms.Android.Services;

public class BackupService : IBackupService
{
    /// <summary>
    /// The request codes let OnActivityResult tell a backup result from a restore result; any other
    /// code leaves the pending task untouched.
    /// </summary>
    private const int BackupRequestCode = 1;
    private const int RestoreRequestCode = 2;

    /// <summary>
    /// Holds the one pending request: Backup and Restore each replace it, and OnActivityResult
    /// completes it and sets it back to null, so a late or repeated result is ignored.
    /// </summary>
    private TaskCompletionSource<bool>? _taskCompletionSource = null;

    public Task<bool> Backup()
    {
        // The suggested name carries the local time to seven fractional-second digits, formatted
        // with the invariant culture so digits and separators don't change with the device locale.
        var fileName = $"Backup_{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fffffff", CultureInfo.InvariantCulture)}.zip";

        Intent intent = new Intent(Intent.ActionCreateDocument);
        intent.AddCategory(Intent.CategoryOpenable);
        intent.SetType("application/zip");
        intent.PutExtra(Intent.ExtraTitle, fileName);

        // The source is created before the picker starts so the result callback finds it; the
        // returned task completes only when OnActivityResult is called with BackupRequestCode.
        _taskCompletionSource = new TaskCompletionSource<bool>();
        Platform.CurrentActivity.StartActivityForResult(intent, BackupRequestCode);
        return _taskCompletionSource.Task;
    }

    public Task<bool> Restore()
    {
        Intent intent = new Intent(Intent.ActionOpenDocument);
        intent.AddCategory(Intent.CategoryOpenable);
        intent.SetType("application/zip");

        _taskCompletionSource = new TaskCompletionSource<bool>();
        Platform.CurrentActivity.StartActivityForResult(intent, RestoreRequestCode);
        return _taskCompletionSource.Task;
    }

    /// <summary>
    /// Expects the picker result for one of the two request codes; returns at once if no request is
    /// pending.
    /// </summary>
    public void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? resultdata)
    {
        if (_taskCompletionSource is null)
        {
            return;
        }

        switch (requestCode)
        {
            case BackupRequestCode:
                if (resultCode == Result.Ok)
                {
                    // Backup application data.
                    var appData = FileSystem.AppDataDirectory;
                    var folderName = new DirectoryInfo(appData).Name;
                    var dbPath = DatabaseService.DatabasePath;

                    // Staging happens in a 'zip' folder inside the parent of the app data folder,
                    // so zip entries mirror that parent's layout: if the app data folder were
                    // named 'files', the database copy becomes entry 'files/<db name>' and
                    // preferences go under 'shared_prefs/'. Restore extracts into that same
                    // parent, which puts each entry back in place.
                    var backupDirectory = Directory.GetParent(appData).FullName;
                    var zipRoot = Path.Combine(backupDirectory, "zip");
                    if (!Directory.Exists(zipRoot))
                    {
                        Directory.CreateDirectory(zipRoot);
                    }

                    var databaseBackupFolder = Path.Combine(zipRoot, folderName);
                    if (!Directory.Exists(databaseBackupFolder))
                    {
                        Directory.CreateDirectory(databaseBackupFolder);
                    }

                    var userDefaultsBackupFolder = Path.Combine(zipRoot, "shared_prefs");
                    if (!Directory.Exists(userDefaultsBackupFolder))
                    {
                        Directory.CreateDirectory(userDefaultsBackupFolder);
                    }

                    // Only preference files whose names start with the package name are taken from
                    // the live shared_prefs folder.
                    var userDefaultFiles = Directory.EnumerateFiles(Path.Combine(backupDirectory, "shared_prefs"))
                        .Where(x => Path.GetFileName(x).StartsWith(Platform.AppContext.PackageName!))
                        .ToList();

                    // Overwrite is true so a staging folder left from an earlier run doesn't make
                    // the copy fail.
                    File.Copy(dbPath, Path.Combine(databaseBackupFolder, Path.GetFileName(dbPath)), true);
                    foreach (var userDefaultsFile in userDefaultFiles)
                    {
                        // Inserts '_backup' before the extension, e.g. 'pkg_prefs.xml' becomes
                        // 'pkg_prefs_backup.xml'; Restore uses this suffix to tell the copies from
                        // live files.
                        var destinationFile = Path.GetFileNameWithoutExtension(userDefaultsFile) + "_backup" + Path.GetExtension(userDefaultsFile);
                        File.Copy(userDefaultsFile, Path.Combine(userDefaultsBackupFolder, destinationFile), true);
                    }

                    try
                    {
                        using var outputStream = Platform.AppContext.ContentResolver.OpenOutputStream(resultdata!.Data!);
                        var zip = new FastZip();
                        // Recursive with no file or folder filters, so every staged file goes in
                        // with a path relative to zipRoot.
                        zip.CreateZip(outputStream, zipRoot, true, null, null);
                    }
                    catch (Exception e)
                    {
                        // The finally block still deletes the staging folder before this return
                        // leaves the method.
                        _taskCompletionSource.SetException(e);
                        _taskCompletionSource = null;
                        return;
                    }
                    finally
                    {
                        // Runs whether zipping succeeded or threw, so the staged copies are
                        // removed either way.
                        Directory.Delete(zipRoot, true);
                    }

                    _taskCompletionSource.SetResult(true);
                    _taskCompletionSource = null;
                }
                else
                {
                    // On cancel the picker may still hand back a document URI; deleting it keeps
                    // an empty zip from being left behind.
                    if (resultdata is not null && resultdata.Data is not null)
                    {
                        global::Android.Provider.DocumentsContract.DeleteDocument(Platform.AppContext.ContentResolver, resultdata.Data);
                    }
                    _taskCompletionSource.SetResult(false);
                    _taskCompletionSource = null;
                }
                break;

            case RestoreRequestCode:
                if (resultCode == Result.Ok)
                {
                    // Extracts into the parent of the app data folder, the same root the backup
                    // was staged from.
                    var backupDirectory = Directory.GetParent(FileSystem.AppDataDirectory).FullName;
                    try
                    {
                        using var inputStream = Platform.AppContext.ContentResolver.OpenInputStream(resultdata!.Data!);
                        ExtractBackup(inputStream!, backupDirectory);
                    }
                    catch (Exception e)
                    {
                        _taskCompletionSource.SetException(e);
                        _taskCompletionSource = null;
                        return;
                    }

                    // Restore user defaults, since overwriting shared_prefs won't work for some reason.
                    var backupedUserDefaultsFiles = Directory.EnumerateFiles(Path.Combine(backupDirectory, "shared_prefs"))
                        .Where(x => x.EndsWith("_backup.xml"))
                        .ToList();
                    // Example: 'pkg_prefs_backup.xml' gives source name 'pkg_prefs_backup' and
                    // destination 'pkg_prefs', the text before the first '_backup'; the copy's
                    // values are written into the live preferences and the copy file is deleted.
                    foreach (var backupedFile in backupedUserDefaultsFiles)
                    {
                        var sourceFileName = Path.GetFileNameWithoutExtension(backupedFile);
                        var destinationFileName = sourceFileName.Substring(0, sourceFileName.IndexOf("_backup"));

                        var source = GetSharedPreferences(sourceFileName);
                        var destination = GetSharedPreferences(destinationFileName);

                        DuplicateUserDefaults(source, destination);
                        File.Delete(backupedFile);
                    }

                    _taskCompletionSource.SetResult(true);
                    _taskCompletionSource = null;
                }
                else
                {
                    _taskCompletionSource.SetResult(false);
                    _taskCompletionSource = null;
                }
                break;
        }
    }

    /// <summary>
    /// Streams zip entries to disk under targetDirectory and throws InvalidDataException at the
    /// first entry whose resolved path falls outside it; entries written before that stay on disk.
    /// </summary>
    private static void ExtractBackup(Stream inputStream, string targetDirectory)
    {
        var basePath = Path.GetFullPath(targetDirectory);
        // The trailing separator keeps the prefix check exact: with base '/a/b', a resolved
        // '/a/bc/x' doesn't start with '/a/b/' and is rejected, as is '/a/x' from an entry named
        // '../x'.
        var basePrefix = Path.EndsInDirectorySeparator(basePath) ? basePath : basePath + Path.DirectorySeparatorChar;

        using var zipStream = new ZipInputStream(inputStream);
        ZipEntry? entry;
        while ((entry = zipStream.GetNextEntry()) is not null)
        {
            var destination = Path.GetFullPath(Path.Combine(basePath, entry.Name));
            if (!destination.StartsWith(basePrefix, StringComparison.Ordinal))
            {
                throw new InvalidDataException($"Backup entry '{entry.Name}' is outside of the restore folder.");
            }

            if (entry.IsDirectory)
            {
                Directory.CreateDirectory(destination);
                continue;
            }

            // Entries that are neither directories nor files are skipped.
            if (!entry.IsFile)
            {
                continue;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            // File.Create overwrites an existing file, and CopyTo reads only the current entry's
            // data from the zip stream.
            using (var output = File.Create(destination))
            {
                zipStream.CopyTo(output);
            }
            // Keeps the timestamp stored in the zip entry rather than the extraction time.
            File.SetLastWriteTime(destination, entry.DateTime);
        }
    }

    /// <summary>
    /// Opens preferences by name, except that the bare package name maps to
    /// '&lt;package&gt;_preferences'; names such as 'pkg_prefs_backup' are used as given.
    /// </summary>
    private ISharedPreferences? GetSharedPreferences(string name)
    {
        return name == Platform.AppContext.PackageName
            ? Platform.AppContext.GetSharedPreferences(name + "_preferences", FileCreationMode.Private)
            : Platform.AppContext.GetSharedPreferences(name, FileCreationMode.Private);
    }

    /// <summary>
    /// Writes every int, bool, long, float and string value from source into destination in one
    /// Commit; values of other types are skipped, and keys found only in destination are kept.
    /// </summary>
    private void DuplicateUserDefaults(ISharedPreferences source, ISharedPreferences destination)
    {
        var allEntries = source.All!;

        using var editor = destination.Edit()!;
        foreach (var entry in allEntries)
        {
            if (entry.Value is int intValue)
                editor.PutInt(entry.Key, intValue);
            else if (entry.Value is bool boolValue)
                editor.PutBoolean(entry.Key, boolValue);
            else if (entry.Value is long longValue)
                editor.PutLong(entry.Key, longValue);
            else if (entry.Value is float floatValue)
                editor.PutFloat(entry.Key, floatValue);
            else if (entry.Value is string stringValue)
                editor.PutString(entry.Key, stringValue);
        }
        editor.Commit();
    }
}
