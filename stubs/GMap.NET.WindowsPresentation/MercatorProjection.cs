// Stands in for GMap.NET's Mercator projection: Web-Mercator with 256-pixel tiles,
// from latitude/longitude to pixels of the whole world map at a zoom level and back.
// It uses no WPF type.
using System;

namespace GMap.NET
{
    internal static class MercatorProjection
    {
        public const double TileSize = 256;
        public const double MaxLatitude = 85.05112878;

        /// <summary>The width (and height) of the whole world map at this zoom, in pixels.</summary>
        public static double MapSize(double zoom) => TileSize * Math.Pow(2, zoom);

        public static void ToPixel(PointLatLng point, double zoom, out double x, out double y)
        {
            var size = MapSize(zoom);
            var lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.Lat)) * Math.PI / 180;
            var sin = Math.Sin(lat);
            x = (point.Lng + 180) / 360 * size;
            y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
        }

        /// <summary>The point at these world pixels; the longitude is brought into [-180, 180).</summary>
        public static PointLatLng FromPixel(double x, double y, double zoom)
        {
            var size = MapSize(zoom);
            var lng = x / size * 360 - 180;
            lng -= 360 * Math.Floor((lng + 180) / 360);
            var lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / size))) * 180 / Math.PI;
            lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, lat));
            return new PointLatLng(lat, lng);
        }
    }
}
