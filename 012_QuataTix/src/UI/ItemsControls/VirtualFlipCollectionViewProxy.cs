/*
 * Provides one ICollectionView for any source. A source that already is an ICollectionView is used
 * as it is. Anything else is wrapped in a CollectionViewSource, whose View is exposed. SetSource
 * always resets first, so only one of the two paths is active at a time. ResetSource clears Source
 * before the CollectionViewSource is dropped.
 */
#region Using Directives


using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Foundation.Collections;

#endregion

namespace QuataTix.UI.ItemsControls
{
    #region Using Directives


    #endregion

    public sealed class VirtualFlipCollectionViewProxy
    {
        #region Fields

        CollectionViewSource _proxyViewSource;
        ICollectionView _originalView;

        #endregion

        #region Regulars

        public void SetSource(object collection)
        {
            this.ResetSource();

            // A collection that is not a view, including null, goes on to the wrapping path with
            // Source set to it.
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

        #endregion

        #region Properties

        public ICollectionView CollectionView
        {
            get
            {
               
                // A view passed in directly wins. Otherwise the wrapper's view is used, or null
                // when no source is set or after ResetSource.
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

        #endregion
    }
}
