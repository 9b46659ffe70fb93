/*
 * Groups a map region, a mode and an ordered annotation list into one value that can be compared
 * for equality. Two layouts are equal when their regions are equal, their modes match and their
 * annotation lists hold equal items in the same positions. The hash code is built the same way, so
 * equal layouts hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Models.Cards.Contents
{
	public sealed class MapLayout : IEquatable<MapLayout>
	{
		public MapLayout(MapRegion region, MapMode mode, List<MapAnnotation> annotations)
		{
			_region = region;
			_mode = mode;
			_annotations = annotations;
		}

		public MapRegion Region
		{
			get { return _region; }
		}

		public MapMode Mode
		{
			get { return _mode; }
		}

		public List<MapAnnotation> Annotations
		{
			get { return _annotations; }
		}

		bool EqualAnnotations(List<MapAnnotation> other)
		{
			if (_annotations.Count!=other.Count) return false;
			// Compares position by position with MapAnnotation's value operator, so order matters:
			// [A, B] and [B, A] have the same count yet are unequal.
			return !_annotations.Where((t,i)=>t!=other[i]).Any();
		}

		public bool Equals(MapLayout other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			return Equals(_region, other._region) && _mode==other._mode && EqualAnnotations(other._annotations);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is MapLayout && Equals((MapLayout)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = (_region != null ? _region.GetHashCode() : 0);
				// The mode enum is mixed in by its integer value.
				hashCode = (hashCode*397) ^ (int) _mode;
				// Combines the pins' hashes in order, matching the item-by-item comparison.
				hashCode = (hashCode*397) ^ (_annotations != null ? _annotations.Aggregate(0, (h, a) => (h*397) ^ (a != null ? a.GetHashCode() : 0)) : 0);
				return hashCode;
			}
		}

		public static bool operator ==(MapLayout left, MapLayout right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MapLayout left, MapLayout right)
		{
			return !Equals(left, right);
		}

		readonly MapRegion _region;
		readonly MapMode _mode;
		readonly List<MapAnnotation> _annotations;
	}
}
