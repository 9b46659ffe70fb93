/*
 * Holds one immutable keyframe of a view move: a center point and a scale factor.
 */
using Windows.Foundation;

namespace QuataTix.Models.Cards.Gadgets
{
	public sealed class TransitionFrame
	{
		public TransitionFrame(Point center, double scale)
		{
			_center = center;
			_scale = scale;
		}

		public Point Center{ get{ return _center; } }

		public double Scale{ get{ return _scale; } }

		readonly Point _center;
		readonly double _scale;
	}
}
