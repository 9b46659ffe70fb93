/*
 * Declares an asynchronous factory that builds an IDXLayer from a resource transit and two sizes.
 */
using DravoNiaDX;
using System.Threading.Tasks;
 
namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public interface IDXLayerFactory
    {
        Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Windows.Foundation.Size contentSize, Windows.Foundation.Size renderSize);
    }
}
