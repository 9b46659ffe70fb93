/*
 * Pairs a center location with a span location as one immutable map region. Its equality and hash
 * follow those of the two locations.
 */
using System;

namespace QuataTix.Models.Cards.Contents
{
	public sealed class MapRegion : IEquatable<MapRegion>
	{
		public MapRegion(MapLocation center, MapLocation span)
		{
			_center = center;
			_span = span;
		}

		public MapLocation Center
		{
			get { return _center; }
		}

		public MapLocation Span
		{
			get { return _span; }
		}

		public bool Equals(MapRegion other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			// The static object.Equals treats two null locations as equal and one null as unequal
			// before MapLocation's own comparison runs.
			return Equals(_center, other._center) && Equals(_span, other._span);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is MapRegion && Equals((MapRegion)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null center or span hashes as 0, which matches Equals, where two nulls compare
				// equal.
				return ((_center != null ? _center.GetHashCode() : 0)*397) ^ (_span != null ? _span.GetHashCode() : 0);
			}
		}

		public static bool operator ==(MapRegion left, MapRegion right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MapRegion left, MapRegion right)
		{
			return !Equals(left, right);
		}

		readonly MapLocation _center;
		readonly MapLocation _span;
	}
}
