/*
 * Adds an upload helper for background-transfer multipart parts that sets the part's Content-Type
 * header from the file via SafeGetContentType, then attaches that file.
 */
using System;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
    public static class BackgroundTransferContentPartExtension
    {
        public static void SafeSetFile(this BackgroundTransferContentPart contentPart, IStorageFile file)
        {
            contentPart.SetHeader("Content-Type", file.SafeGetContentType());
            contentPart.SetFile(file);
        }
    }
}
