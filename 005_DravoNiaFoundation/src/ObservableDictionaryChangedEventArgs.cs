/*
 * Carries the kind of change and the affected key for a map-changed notification; both are fixed
 * at construction and read-only afterward.
 */
using Windows.Foundation.Collections;

namespace DravoNia.Foundation
{
    public class ObservableDictionaryChangedEventArgs<TKey> : IMapChangedEventArgs<TKey>
    {
        public ObservableDictionaryChangedEventArgs(CollectionChange change, TKey key)
        {
            CollectionChange = change;
            Key = key;
        }

        public CollectionChange CollectionChange { get; }

        public TKey Key { get; }
    }
}
