/*
 * Exposes separate content and validation timestamps so callers can compare them.
 */
using System;

namespace QuataTix.UI.Controls
{
    public interface IUpdateTrackable
    {
        DateTime ContentTimestamp { get; }
        DateTime ValidationTimestamp { get; }
    }
}
