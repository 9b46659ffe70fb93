using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Services 
{
    /// <summary>
    /// Behaviors related to capturing printed screen.
    /// </summary>
    public interface IPrintScreenService 
    {
        /// <summary>
        /// Handled capture screen system operation.
        /// </summary>
        /// <returns>Operation.</returns>
        Task<ImageData> PrintScreenAsync();

        /// <summary>
        /// Handled capture screen system operation.
        /// </summary>
        /// <param name="longLength">The length to output.</param>
        /// <returns>Operation.</returns>
        Task<ImageData> PrintScreenAsync(int longLength);
    }
}
