/*
 * The const 30 is inlined into callers, so changing it requires recompiling them.
 */
namespace QuataTix.Services.Sessions
{
    public static class ScreenSharingSpecifications
    {
        public const long KeepAliveIntervalSeconds = 30;
    }
}
