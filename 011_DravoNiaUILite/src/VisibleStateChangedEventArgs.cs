/*
 * Immutable event data carrying a single IsClipped flag that is fixed at construction and exposed
 * read-only.
 */
using System;

namespace DravoNia.UI.Lite
{
    public sealed class VisibleStateChangedEventArgs
    {
        private readonly Boolean _isClipped;

        public VisibleStateChangedEventArgs(Boolean isClipped)
        {
            _isClipped = isClipped;
        }

        public Boolean IsClipped
        {
            get { return _isClipped; }
        }
    }
}
