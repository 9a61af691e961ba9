// Stands in for GMap.NET's PointLatLng and GPoint: a geographic point and a point in the map control's local pixels.
using System;
using System.Globalization;

namespace GMap.NET
{
    /// <summary>A geographic point, latitude and longitude in degrees; equal when both are equal.</summary>
    public struct PointLatLng : IEquatable<PointLatLng>
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; }
        public double Lng { get; }

        public bool Equals(PointLatLng other) => Lat.Equals(other.Lat) && Lng.Equals(other.Lng);
        public override bool Equals(object obj) => obj is PointLatLng other && Equals(other);
        public override int GetHashCode() => Lat.GetHashCode() * 397 ^ Lng.GetHashCode();
        public static bool operator ==(PointLatLng a, PointLatLng b) => a.Equals(b);
        public static bool operator !=(PointLatLng a, PointLatLng b) => !a.Equals(b);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{{Lat={0}, Lng={1}}}", Lat, Lng);
    }

    /// <summary>A point in the map control's local coordinates, in whole pixels.</summary>
    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; }
        public long Y { get; }

        public override string ToString() => "{X=" + X + ", Y=" + Y + "}";
    }
}
