// Stands in for Android.Provider (Mono.Android): MediaStore names and DocumentsContract over local files.
using Android.Content;

namespace Android.Provider
{
	public static class MediaStore
	{
		public interface IMediaColumns
		{
			const string DisplayName = "_display_name";
			const string MimeType = "mime_type";
		}

		public static class Images
		{
			public static class Media
			{
				public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
			}
		}
	}

	public static class DocumentsContract
	{
		public static bool DeleteDocument(ContentResolver content, Android.Net.Uri documentUri)
		{
			var exists = File.Exists(documentUri.Path);
			File.Delete(documentUri.Path);
			return exists;
		}
	}
}
