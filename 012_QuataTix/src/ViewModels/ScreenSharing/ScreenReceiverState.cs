/*
 * Immutable value pairing a screen receiver's behavior with the sharing id and publisher it
 * applies to. It has value equality, so states can be compared with == and used as dictionary
 * keys. Equality and hashing use only behavior and id, so two states that differ just in publisher
 * count as equal.
 */
using System;

namespace QuataTix.ViewModels.ScreenSharing
{
    public struct ScreenReceiverState : IEquatable<ScreenReceiverState>
    {
        private readonly ScreenReceiverBehavior _behavior;
        private readonly string _screenSharingId;
        private readonly long _publisher;

        public ScreenReceiverState(ScreenReceiverBehavior behavior,string screenSharingId,long publisher)
        {
            _behavior = behavior;
            _screenSharingId = screenSharingId;
            _publisher = publisher;
        }
        public ScreenReceiverBehavior Behavior { get { return _behavior; } }
        public string ScreenSharingId { get { return _screenSharingId; } }
        public long Publisher { get { return _publisher; } }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // The cast runs only after this type test, so an argument of any other type returns
            // false instead of throwing.
            if (!(obj is ScreenReceiverState)) return false;
            return Equals((ScreenReceiverState)obj);
        }

        /// <summary>
        /// Shared resting state with a null id and publisher 0.
        /// </summary>
        public static readonly ScreenReceiverState Idle = new ScreenReceiverState(ScreenReceiverBehavior.Idle,null,0);


        public bool Equals(ScreenReceiverState other)
        {
            // Publisher is deliberately left out. string.Equals treats two null ids as equal, so
            // any state with Idle behavior and a null id equals Idle.
            return _behavior == other._behavior && string.Equals(_screenSharingId, other._screenSharingId);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap instead of throwing in a checked build. A null
                // id adds 0, which keeps equal states, including null-id ones, on the same hash.
                return ((int)_behavior * 397) ^ (_screenSharingId != null ? _screenSharingId.GetHashCode() : 0);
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
    }
}
