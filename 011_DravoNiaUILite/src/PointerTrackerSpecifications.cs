/*
 * Fixed pointer tracker settings: pivot and range radii, a red color, and a default duration for
 * each TrajectoryMode, where Unknown and any unlisted mode return 0.
 */
using Windows.UI;

namespace DravoNia.UI.Lite
{
	public static class PointerTrackerSpecifications
	{
		public const double PivotRadius = 5.0;
		public const double RangeRadius = 50.0;
		public static readonly Color Color = Colors.Red;

		public static double GetDefaultDuration(TrajectoryMode mode)
		{
			switch (mode)
			{
				case TrajectoryMode.Unknown:
					return 0;
				case TrajectoryMode.LaserPointer:
					return 3.2;
				case TrajectoryMode.Spotlight:
					return 2.0;
				case TrajectoryMode.Stroke:
					return 5.0;
				default:
					return 0;
			}
		}
	}
}
