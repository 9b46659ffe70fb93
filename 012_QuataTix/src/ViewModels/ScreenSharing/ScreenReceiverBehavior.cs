/*
 * Role and mode of the screen receiver; Idle is pinned to zero, so an unset or default value reads
 * as Idle.
 */
namespace QuataTix.ViewModels.ScreenSharing
{
    public enum ScreenReceiverBehavior
    {
        Idle = 0,

        AsPublisherInFullscreen,

        AsPublisherInComparison,

        AsObserverInFullscreen,

        AsReceiverInComparison,

        AsReceiverInFullscreen,

        AsPresenterInFullscreen,
    }
}
