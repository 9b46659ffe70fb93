/*
 * Supplies an ICollectionView for any assigned collection: a source that already is an
 * ICollectionView is handed out as is, and any other object is wrapped in a CollectionViewSource
 * whose View is returned instead. At most one of the two fields is set at a time.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class GridLayoutCollectionViewProxy
    {
        CollectionViewSource _proxyViewSource;
        ICollectionView _originalView;

        public void SetSource(object collection)
        {
            // Clearing first detaches any earlier wrapper, so it no longer keeps the old
            // collection as its Source.
            this.ResetSource();

            _originalView = collection as ICollectionView;

            if (_originalView != null)
            {
                return;
            }

            if (_proxyViewSource == null)
            {
                _proxyViewSource = new CollectionViewSource();
            }

            _proxyViewSource.Source = collection;
        }

        public void ResetSource()
        {
            if (_proxyViewSource != null)
            {
                _proxyViewSource.Source = null;
                _proxyViewSource = null;
            }

            _originalView = null;
        }

        public ICollectionView CollectionView
        {
            get
            {
                if (_originalView != null)
                {
                    return _originalView;
                }

                if (_proxyViewSource == null)
                {
                    return null;
                }

                return _proxyViewSource.View;
            }
        }
    }
}
