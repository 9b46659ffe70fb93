/*
 * Holds an immutable receiver state made of a behavior, a screen-sharing id and a publisher id.
 * Its value equality compares only the behavior and the id.
 */
using System;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public struct ScreenReceiverState : IEquatable<ScreenReceiverState>
    {
        /// <summary>
        /// The Idle state has no sharing id and publisher 0.
        /// </summary>
        public static readonly ScreenReceiverState Idle =
            new ScreenReceiverState(ScreenReceiverBehavior.Idle, null, 0);

        private readonly ScreenReceiverBehavior _behavior;
        private readonly string _screenSharingId;
        private readonly long _publisher;

        /// <summary>
        /// Publisher is left out, so (behavior X, "s", 1) equals (behavior X, "s", 2). Property
        /// setters that compare values with Equals therefore treat a change of publisher alone as
        /// no change.
        /// </summary>
        public bool Equals(ScreenReceiverState other)
        {
            return (this._behavior == other._behavior)
                && string.Equals(this._screenSharingId, other._screenSharingId);
        }

        /// <summary>
        /// The hash uses the same two fields as Equals, so equal states hash alike. The multiplier
        /// by 397 mixes the behavior into the bits of the string hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((int)this._behavior * 397)
                    ^ (this._screenSharingId != null ? this._screenSharingId.GetHashCode() : 0);
            }
        }

        public static bool operator ==(ScreenReceiverState left, ScreenReceiverState right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScreenReceiverState left, ScreenReceiverState right)
        {
            return !left.Equals(right);
        }

        public ScreenReceiverState(
            ScreenReceiverBehavior behavior,
            string screenSharingId,
            long publisher)
        {
            this._behavior = behavior;
            this._screenSharingId = screenSharingId;
            this._publisher = publisher;
        }

        public ScreenReceiverBehavior Behavior
        {
            get { return this._behavior; }
        }

        public string ScreenSharingId
        {
            get { return this._screenSharingId; }
        }

        public long Publisher
        {
            get { return this._publisher; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The type test makes a boxed value of another type return false instead of throwing
            // on the cast.
            return obj is ScreenReceiverState && this.Equals((ScreenReceiverState)obj);
        }
    }
}
