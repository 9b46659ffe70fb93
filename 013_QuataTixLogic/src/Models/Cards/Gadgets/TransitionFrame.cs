/*
 * Holds one immutable transition frame, a Center point and a Scale, both fixed in the constructor.
 */
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class TransitionFrame
    {
        private readonly Point _center;
 
        private readonly double _scale;
        public TransitionFrame(Point center, double scale)
        {
            _center = center;
            _scale = scale;
        }
        public Point Center
        {
            get { return _center; }
        }
        public double Scale
        {
            get { return _scale; }
        }
    }
}
