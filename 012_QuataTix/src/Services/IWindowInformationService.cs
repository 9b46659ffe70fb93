using Windows.Foundation;

namespace QuataTix.Services 
{
    /// <summary>
    /// Provides generic view information.
    /// </summary>
    public interface IWindowInformationService 
    {
        /// <summary>
        /// Referencial size of current application view.
        /// </summary>
        /// <returns>Sizes.</returns>
        Size GetCurrentWindowSize();
    }
}
