/*
 * Opens per-course notification subscriptions that report to an IRemoteNotificationCallback; the
 * session itself is disposed asynchronously.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public interface IRemoteNotificationSession : IAsyncDisposable
    {
        RemoteSubscription<RemoteCourseChannel> Subscribe(long courseId, IRemoteNotificationCallback callback);
    }
}
