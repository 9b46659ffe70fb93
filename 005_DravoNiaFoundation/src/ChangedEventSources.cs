/*
 * Supplies a shared Empty IChangedEventSource whose NotifyChanged does nothing, for places that
 * need a source but should raise nothing.
 */
namespace DravoNia.Foundation
{
    public static class ChangedEventSources
    {
        public static readonly IChangedEventSource Empty = new NullChangedEventSource();

        private sealed class NullChangedEventSource : IChangedEventSource
        {
            #region IChangedEventSource members

            public void NotifyChanged()
            {
                // NOP
            }

            #endregion
        }
    }
}
