/*
 * Reads a pointer tool update from a JsonObject. The id, type and points strings fall back to
 * null, and the radii have fixed numeric fallbacks. The color falls back to
 * PointerTrackerSpecifications.Color. When duration is absent, its fallback depends on the parsed
 * type, as traced in GetDefaultDuration.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.UI;

namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>
    /// ポインタツールの共有更新Jsonから、それぞれの持つ値を取り出すのに使われる、リードオンリーな
    /// Jsonパーサです。
    /// </summary>
    public sealed class PointerSharingCommandParser
    {
        private readonly JsonObject _root;
        public PointerSharingCommandParser(JsonObject root)
        {
            _root = root;
        }

        public string ParseId()
        {
            return _root.SafeGetNamedString("id", null);
        }

        public string ParseType()
        {
            return _root.SafeGetNamedString("type", null);
        }

        /// <summary>
        /// The points are returned as the raw string; they are not decoded here.
        /// </summary>
        public string ParsePoints()
        {
            return _root.SafeGetNamedString("points", null);
        }

        /// <summary>
        /// Falls back to 5.0 when the key is absent; the range radius uses 50.0 and the plain
        /// radius uses 5.0.
        /// </summary>
        public double ParsePivotRadius()
        {
            return _root.SafeGetNamedNumber("pivotRadius", 5.0);
        }

        public double ParseRangeRadius()
        {
            return _root.SafeGetNamedNumber("rangeRadius", 50.0);
        }

        public double ParseRadius()
        {
            return _root.SafeGetNamedNumber("radius", 5.0);
        }

        private double GetDefaultDuration()
        {
            // Maps the type string to a TrajectoryMode. A missing type (null) or an unknown one
            // falls to None, so {"type":"stroke"} with no duration gets the Stroke default.
            switch (ParseType())
            {
                case "spotlight":
                    return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Spotlight);
                case "laserPointer":
                    return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.LaserPointer);
                case "stroke":
                    return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.Stroke);
                default:
                    return PointerTrackerSpecifications.GetDefaultDuration(TrajectoryMode.None);
            }
        }

        public double ParseDuration()
        {
            // The fallback is computed before the lookup, so the type is read again on every call,
            // even when a duration is present.
            return _root.SafeGetNamedNumber("duration", GetDefaultDuration());
        }

        public Color ParseColor()
        {
            return _root.SafeGetNamedColor("color", PointerTrackerSpecifications.Color);
        }
    }
}
