/*
 * Converts between a map zoom level and the latitude and longitude spans, in degrees, that a
 * viewport of a given pixel size shows. Each method goes through meters per pixel: at zoom 0 the
 * equatorial circumference spreads over 256 pixels, each zoom step halves that, and the cosine of
 * latitude scales it.
 */
using System;

namespace QuataTix.Services.Map
{
    public static class MapHelper
    {
        private const double DegreeToRadian = Math.PI / 180d;
        private const double RadiusMeter = 6378137d;
        private const double CircuitMeter = 40075016.68557849d;

        private const double MetersPerLatitude = DegreeToRadian * RadiusMeter;

        private static double MetersPerLongitude(double latitude)
        {
            return Math.Cos(latitude * DegreeToRadian) * MetersPerLatitude;
        }

        /// <summary>
        /// Meters per pixel at zoom 0 on the equator, since the 256-pixel width spans the whole
        /// circumference.
        /// </summary>
        private const double MetersPerBing = CircuitMeter / 256d;

        public static double GetZoomLevel(double latitude, double longitudeDelta, double width)
        {
            double longitudeDeltaMeters = (MetersPerLongitude(latitude) * longitudeDelta);

            double metersPerPixel = longitudeDeltaMeters / width;

            // The cosines cancel, so zoom is log2(360·width / (256·longitudeDelta)); for example,
            // 360 degrees across 256 pixels gives zoom 0.
            double zoom = Math.Log(MetersPerBing * Math.Cos(latitude * DegreeToRadian) / metersPerPixel, 2D);

            return zoom;
        }

        private static double GetMetersPerPixel(double latitude, double zoomLevel)
        {
            return (MetersPerBing * Math.Cos(latitude * DegreeToRadian)) / (Math.Pow(2, zoomLevel));
        }

        public static double GetLatitudeDelta(double latitude, double zoomLevel, double height)
        {
            var latitudeDeltaMeters = GetMetersPerPixel(latitude, zoomLevel) * height;

            return latitudeDeltaMeters / MetersPerLatitude;
        }

        public static double GetLongitudeDelta(double latitude, double zoomLevel, double width)
        {
            var longitudeDeltaMeters = GetMetersPerPixel(latitude, zoomLevel) * width;

            var metersPerLongitude = (MetersPerLongitude(latitude));

            return longitudeDeltaMeters / metersPerLongitude;
        }
    }
}
