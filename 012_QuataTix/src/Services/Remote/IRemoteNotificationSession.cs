/*
 * Registers a callback for a single course id and returns a RemoteSubscription handle; the session
 * itself is disposed asynchronously.
 */
namespace QuataTix.Services.Remote
{
    using DravoNia.Foundation;

    public interface IRemoteNotificationSession : IAsyncDisposable
    {
        RemoteSubscription<RemoteCourseChannel> Subscribe(long courseId, IRemoteNotificationCallback callback);
    }
}
