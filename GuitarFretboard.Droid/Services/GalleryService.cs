/*
 * Saves image bytes to the device's shared pictures. From API 29 it inserts a MediaStore entry and
 * writes the bytes to the URI it gets back, without asking for any permission. On older versions
 * it requests write-storage permission when needed. It then writes the file into the public
 * Pictures folder and broadcasts a media-scan request so the new file is indexed.
 */
using GuitarFretboard.Services;
using Android.Content;
using Android.OS;
using Android.Provider;
using System.Threading.Tasks;
using System;
using Android.Net;
using Android.App;
using System.IO;
using Xamarin.Essentials;

namespace GuitarFretboard.Droid.Services
{
    public class GalleryService : IGalleryService
    {
        public async Task SaveImage(byte[] data, string filename)
        {
            var context = Application.Context;
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                var contentResolver = context.ContentResolver;
                var values = new ContentValues();
                // Only the display name and MIME type are set, and the MIME type is PNG whatever
                // the bytes contain.
                values.Put(MediaStore.IMediaColumns.DisplayName, filename);
                values.Put(MediaStore.IMediaColumns.MimeType, "image/png");

                var imageUri = contentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                var stream = contentResolver.OpenOutputStream(imageUri);
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();
            }
            else
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                // Checked again after the request, because the user may deny it; a denial ends in
                // an exception for the caller.
                if (status != PermissionStatus.Granted)
                {
                    throw new Exception("App can't save image to gallery without Storage permission. Grant permission for the app and try again.");
                }

                var path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                if (!Directory.Exists(path.ToString()))
                {
                    Directory.CreateDirectory(path.ToString());
                }
                var filepath = System.IO.Path.Combine(path.ToString(), filename);
                // A file with the same name in that folder is overwritten.
                File.WriteAllBytes(filepath, data);

                var result = new Intent(Intent.ActionMediaScannerScanFile);
                result.SetData(Android.Net.Uri.FromFile(new Java.IO.File(filepath)));
                context.SendBroadcast(result);
            }
        }
    }
}
