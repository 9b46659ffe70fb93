/*
 * Holds two mutable Windows.Foundation points: a last offset and a next position.
 */
using Windows.Foundation;
namespace DravoNia.UI.Desktop
{
    
    public sealed class EntranceTargetPosition
    {
        public Point LastOffset { get; set; }

        public Point NextPosition { get; set; }
    }
}
