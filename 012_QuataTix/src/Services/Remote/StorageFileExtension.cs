/*
 * Returns a file's content type, or application/octet-stream when it is null or empty, so the
 * result is never empty.
 */
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public static class StorageFileExtension
	{
		public static string SafeGetContentType(this IStorageFile storageFile)
		{
			var contentType = storageFile.ContentType;
			if(string.IsNullOrEmpty(contentType) == false)
				return contentType;
			return "application/octet-stream";
		}
	}
}
