/*
 * Exposes one ICollectionView for any source: a collection that already is an ICollectionView is
 * returned directly, and anything else is wrapped in a new CollectionViewSource whose View is
 * returned. ResetSource detaches the source from the wrapper and forgets both, so CollectionView
 * returns null until SetSource runs again.
 */
using System.ComponentModel;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipCollectionViewProxy
    {
        private CollectionViewSource _proxyViewSource;
        private ICollectionView _originalView;

        public void SetSource(object collection)
        {
            // Clearing first means a previous wrapper never keeps its old source.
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
