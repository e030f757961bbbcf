/*
 * Saves image bytes to the device's shared pictures. On Android 10 and later it inserts a
 * MediaStore row and writes to it. Earlier versions first need storage write permission, then
 * write a file to the public Pictures folder and ask the media scanner to index it.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using GuitarFretboard.Services;
using Microsoft.Maui.ApplicationModel;
using AndroidNet = Android.Net;
using File = Java.IO.File;

namespace GuitarFretboard.Platforms.Android.Services;

public class GalleryService : IGalleryService
{
    public async Task SaveImage(byte[] data, string filename)
    {
        var context = Platform.AppContext;

        if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
        {
            // On Android 10 we don't need permissions to insert directly to Media Storage Gallery
            var resolver = context.ContentResolver!;
            var contentValues = new ContentValues();
            contentValues.Put(MediaStore.IMediaColumns.DisplayName, filename);
            // The MIME type is always image/png, whatever the filename or bytes.
            contentValues.Put(MediaStore.IMediaColumns.MimeType, "image/png");

            // Insert returns the URI of the new media row, and that URI is then opened for
            // writing.
            var uri = resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues)!;

            var imageStream = resolver.OpenOutputStream(uri)!;
            imageStream.Write(data, 0, data.Length);
            imageStream.Flush();
            imageStream.Close();
        }
        else
        {
            // The user is asked only when the permission isn't already granted; a denial ends in
            // an exception, so nothing is written.
            var permissionStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            if (permissionStatus != PermissionStatus.Granted)
            {
                throw new Exception("App can't save image to gallery without Storage permission. Grant permission for the app and try again.");
            }

            var directory = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures)!;
            if (!Directory.Exists(directory.ToString()))
            {
                Directory.CreateDirectory(directory.ToString());
            }

            var destination = Path.Combine(directory.ToString(), filename);
            // WriteAllBytes overwrites any existing file with the same name.
            System.IO.File.WriteAllBytes(destination, data);

            // Send the scanning intent.
            var mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            mediaScanIntent.SetData(AndroidNet.Uri.FromFile(new File(destination)));
            context.SendBroadcast(mediaScanIntent);
        }
    }
}
