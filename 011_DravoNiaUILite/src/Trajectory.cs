/*
 * Defines a trajectory sample that records a mode, a point, a time value, two radii, a duration
 * and a color, and has identity-based equality. It also defines a collection that keeps only the
 * newest 500 samples, and a single-slot holder that pairs one sample with a numeric id.
 */
using System;
using System.Collections.ObjectModel;
using Windows.UI;
using Windows.Foundation;

namespace DravoNia.UI.Lite
{
    public struct TrajectoryPoint : IEquatable<TrajectoryPoint>
    {
        /// <summary>
        /// Each construction draws a new Guid, so two points built with identical arguments are
        /// still unequal. Instances made without this constructor share the default Id and compare
        /// equal to one another.
        /// </summary>
        private Guid Id { get; set; }

        public string TrajectoryId { get; private set; }

        public TrajectoryMode Mode { get; private set; }

        public Point Point { get; private set; }

        public ulong Microseconds { get; private set; }

        public double PivotRadius { get; private set; }

        public double RangeRadius { get; private set; }

        public double Duration { get; private set; }

        public Color Color { get; private set; }

        public TrajectoryPoint(string trajectoryId, TrajectoryMode mode, Point point, ulong microseconds, double duration, Color color, double pivotRadius, double rangeRadius)
            : this()
        {
            this.Duration = duration;
            this.Color = color;
            this.RangeRadius = rangeRadius;
            this.TrajectoryId = trajectoryId;
            this.Id = Guid.NewGuid();
            this.Mode = mode;
            this.Point = point;
            this.Microseconds = microseconds;
            this.PivotRadius = pivotRadius;
        }

        #region IEquatable
        /// <summary>
        /// Equality, hash code and both operators compare only Id, so none of the public values
        /// take part.
        /// </summary>
        public bool Equals(TrajectoryPoint other)
        {
            return this.Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public static bool operator ==(TrajectoryPoint left, TrajectoryPoint right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TrajectoryPoint left, TrajectoryPoint right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Returns false for null or any non-TrajectoryPoint, then compares by Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;

            return obj is TrajectoryPoint && this.Equals((TrajectoryPoint)obj);
        }
        #endregion
    }

    public class TrajectoryPointer : ObservableCollection<TrajectoryPoint>
    {
        public const int MaxPointCount = 500;

        public void PushPoint(TrajectoryPoint point)
        {
            this.Add(point);

            // Adds first and then drops the oldest entries from the front until at most 500
            // remain, so each overflowing push raises a collection-change notification for the add
            // and one for each removal.
            while (this.Count > TrajectoryPointer.MaxPointCount)
            {
                this.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Holds at most one saved point and its id.
    /// </summary>
    public class TrajectoryPointStore
    {
        public bool HasValue { get { return this._hasValue; } }
        private bool _hasValue;

        public uint Id { get; private set; }

        public TrajectoryPoint Point { get; private set; }

        public void Save(uint id, TrajectoryPoint point)
        {
            this.Id = id;
            this.Point = point;
            this._hasValue = true;
        }

        /// <summary>
        /// Only clears the flag. Id and Point keep their last values, so callers must check
        /// HasValue before reading them.
        /// </summary>
        public void Clear()
        {
            this._hasValue = false;
        }
    }
}
