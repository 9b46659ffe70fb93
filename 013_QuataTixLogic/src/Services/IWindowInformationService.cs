/*
 * Returns the current window size as a Windows.Foundation Size.
 */
using Windows.Foundation;

namespace QuataTix.Logic.Services
{
    public interface IWindowInformationService
    {
        Size GetCurrentWindowSize();
    }
}
