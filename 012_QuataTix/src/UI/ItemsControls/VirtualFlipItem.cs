/*
 * Wraps one item value with three flags about its loading state. The value is fixed at
 * construction. IsLoading, IsLoaded and IsStandby are separate auto-properties with no code here
 * linking them, so any combination can be set.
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

    public sealed class VirtualFlipItem
    {
        #region Fields

        readonly object _value;

        #endregion
        #region Constructors

        public VirtualFlipItem(object value)
        {
            _value = value;

        }

        #endregion
        #region Properties

        public object Value
        {
            get
            {
                return _value;
            }
        }

        public bool IsLoading
        {
            get;set;
        }

        public bool IsLoaded
        {
            get;set;
        }

        public bool IsStandby
        {
            get;set;
        }

        #endregion
    }
}
