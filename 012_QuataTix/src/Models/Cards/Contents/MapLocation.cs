/*
 * Holds an immutable latitude and longitude pair with value equality.
 */
using System;

namespace QuataTix.Models.Cards.Contents
{
	public sealed class MapLocation : IEquatable<MapLocation>
	{
		public MapLocation(double latitude, double longitude)
		{
			_latitude = latitude;
			_longitude = longitude;
		}

		public double Latitude
		{
			get { return _latitude; }
		}

		public double Longitude
		{
			get { return _longitude; }
		}

		public bool Equals(MapLocation other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			// double.Epsilon is the smallest positive double, so a difference below it can only be
			// zero, and this tests for exactly equal coordinates. For example, 35.0 and 35.0000001
			// are unequal, and a NaN coordinate never equals anything but the same instance.
			return Math.Abs(_latitude - other._latitude) < double.Epsilon && Math.Abs(_longitude - other._longitude) < double.Epsilon;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is MapLocation && Equals((MapLocation)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplies the latitude hash by 397 before mixing in the longitude, so swapped
				// coordinates usually hash differently.
				return (_latitude.GetHashCode()*397) ^ _longitude.GetHashCode();
			}
		}

		public static bool operator ==(MapLocation left, MapLocation right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MapLocation left, MapLocation right)
		{
			return !Equals(left, right);
		}

		readonly double _latitude;
		readonly double _longitude;
	}
}
