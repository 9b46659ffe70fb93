/*
 * Reads a shared pointer command from JSON: its id, type, point data as a single string, radii,
 * duration and color. Missing radii fall back to fixed numbers, while duration and color fall back
 * to values from PointerTrackerSpecifications.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using Windows.Data.Json;
using Windows.UI;

namespace QuataTix.Services.Remote.ScreenSharing
{
	public sealed class PointerSharingCommandParser
	{
		private readonly JsonObject _root;

		public PointerSharingCommandParser(JsonObject root)
		{
			_root = root;
		}

		public string ParseId()
		{
			return _root.SafeGetNamedString("id");
		}

		public string ParseType()
		{
			return _root.SafeGetNamedString("type");
		}

		public string ParsePoints()
		{
			return _root.SafeGetNamedString("points");
		}

		public double ParsePivotRadius()
		{
			return _root.SafeGetNamedNumber("pivotRadius", 5);
		}

		public double ParseRangeRadius()
		{
			return _root.SafeGetNamedNumber("rangeRadius", 50);
		}

		public double ParseRadius()
		{
			return _root.SafeGetNamedNumber("radius", 5);
		}
		/// <summary>
		/// Maps the type string to a TrajectoryMode for the default duration; any other type, or a
		/// missing one, uses TrajectoryMode.Unknown.
		/// </summary>
		double GetDefaultDuration()
		{
			switch(ParseType())
			{
			case "spotlight":		return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Spotlight);
			case "laserPointer":	return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.LaserPointer);
			case "stroke":			return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Stroke);
			}
			return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Unknown);
		}
		
		public double ParseDuration()
		{
			// The default is computed, which reads the type, even when duration is present.
			var duration = _root.SafeGetNamedNumber("duration", GetDefaultDuration());
			return duration;
		}

		public Color ParseColor()
		{
			return _root.SafeGetNamedColor("color", PointerTrackerSpecifications.Color);
		}
	}
}
