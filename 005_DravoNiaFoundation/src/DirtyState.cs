/*
 * Tracks a dirty flag and the local time it was last set.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class DirtyState : IDirtyState
    {
        public bool IsDirty { get; private set; }

        public DateTime DirtyAt { get; private set; }

        public void SetDirty()
        {
            IsDirty = true;
            DirtyAt = DateTime.Now;
        }

        public void ClearDirty()
        {
            // DirtyAt keeps its last value after clearing.
            IsDirty = false;
        }
    }
}
