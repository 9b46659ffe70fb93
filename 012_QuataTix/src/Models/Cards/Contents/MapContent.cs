/*
 * Describes a map card screen: the map mode, the region shown, an optional snapshot image asset
 * and a list of pin annotations, plus a flag for a map that has not been set up. MapAnnotation
 * gives annotations value equality over location, title and the title-modified flag, so lists of
 * them can be compared item by item. MapContent's fields are read-only after construction, but its
 * annotation list and the annotations in it can still be changed in place. Assets yields the
 * snapshot file when there is one.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
	#region MapAnnotation
	public sealed class MapAnnotation : IEquatable<MapAnnotation>
	{
		public MapLocation Location{ get; set; }

		public string Title{ get; set; }

		public bool IsTitleModified{ get; set; }

		public bool Equals(MapAnnotation other)
		{
			if (ReferenceEquals(other, null)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Location is compared with object.Equals, so two null locations count as equal;
			// otherwise MapLocation's own equality decides.
			return Equals(Location, other.Location) && string.Equals(Title, other.Title) && IsTitleModified.Equals(other.IsTitleModified);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is MapAnnotation && Equals((MapAnnotation)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (Location != null ? Location.GetHashCode() : 0);
				hashCode = (hashCode*397)^(Title != null ? Title.GetHashCode() : 0);
				hashCode = (hashCode*397)^IsTitleModified.GetHashCode();
				return hashCode;
			}
		}

		public static bool operator ==(MapAnnotation left, MapAnnotation right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(MapAnnotation left, MapAnnotation right)
		{
			return !Equals(left, right);
		}
	}
	#endregion

	/// <summary>
	/// 地図の画面内容。
	/// </summary>
	public sealed class MapContent : IContent, IAssetHolder
	{
		/// <summary>
		/// Builds the placeholder map: IsEmpty is true, the mode is Standard, the region has center
		/// and span both at (0, 0), there is no snapshot and the annotation list is empty.
		/// </summary>
		public MapContent(Size size)
			: this(true, size, MapMode.Standard, new MapRegion(new MapLocation(0, 0), new MapLocation(0, 0)), null, new List<MapAnnotation>())
		{
		}

		public MapContent(Size size, MapMode mode, MapRegion region, AssetFile snapshotFile, List<MapAnnotation> annotations)
			: this(false, size, mode, region, snapshotFile, annotations)
		{
		}

		public MapContent(bool isEmpty, Size size, MapMode mode, MapRegion region, AssetFile snapshotFile, List<MapAnnotation> annotations)
		{
			_isEmpty = isEmpty;
			_mode = mode;
			_region = region;
			_size = size;
			_snapshotFile = snapshotFile;
			_annotations = annotations;
		}


		/// <summary>
		/// サイズ
		/// </summary>
		/// <value>サイズ</value>
		public Size Size
		{
			get { return _size; }
		}

		public IContent Clone()
		{
			// The list is copied, so adding or removing pins on the copy leaves this one alone.
			// The MapAnnotation objects are shared, though, so editing an annotation's properties
			// shows in both.
			return new MapContent(_isEmpty, _size, _mode, _region, _snapshotFile, new List<MapAnnotation>(_annotations));
		}

		public MapRegion Region { get { return _region; } }

		public List<MapAnnotation> Annotations { get { return _annotations; } }

		public MapMode Mode { get { return _mode; } }

		public AssetFile SnapshotFile
		{
			get
			{
				return _snapshotFile;
			}
		}

		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットの反復子</value>
		public IEnumerable<AssetFile> Assets
		{
			get
			{
				if (SnapshotFile == null) yield break;
				yield return SnapshotFile;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return _isEmpty;
			}
		}
		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly bool _isEmpty;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly MapMode _mode;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly MapRegion _region;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly Size _size;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly AssetFile _snapshotFile;

		/// <summary>
		/// バッキングフィールド
		/// </summary>
		readonly List<MapAnnotation> _annotations;
	}
}
