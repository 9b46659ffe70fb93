/*
 * Kinds of upload a notification reports. Unknown comes first, so it is the zero default value.
 */
namespace QuataTix.Logic.Models.Remote
{
    public enum UploadingNotificationType
    {
        Unknown,
        Share,
        Distribute
    }
}
