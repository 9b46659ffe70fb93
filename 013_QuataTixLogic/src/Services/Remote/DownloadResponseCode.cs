/*
 * Result codes of a download request. Failed comes first, so it is the zero default.
 */
namespace QuataTix.Logic.Services.Remote
{
    public enum DownloadResponseCode
    {
        Failed,
        Ok,
        Processing,
        Unknown
    }
}
