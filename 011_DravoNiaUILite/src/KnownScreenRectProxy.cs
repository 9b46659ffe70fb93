/*
 * Holds an IKnownScreenRect in a bindable Value property whose setter goes through the base
 * class's SetProperty.
 */
using Windows.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed class KnownScreenRectProxy : BindableBase
    {
        private IKnownScreenRect _value;

        public IKnownScreenRect Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
    }
}
