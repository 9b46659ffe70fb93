/*
 * Captures the screen as ImageData, optionally given a longLength value.
 */
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace QuataTix.Logic.Services
{
    public interface IPrintScreenService
    {
        Task<ImageData> PrintScreenAsync();
        Task<ImageData> PrintScreenAsync(int longLength);
    }
}
