/*
 * Wraps one item value with three independent settable flags, IsLoading, IsLoaded and IsStandby,
 * none of which this class sets or checks itself.
 */
namespace DravoNia.UI.Lite
{
    public sealed class VirtualFlipItem
    {
        private readonly object _value;

        public VirtualFlipItem(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }

        public bool IsLoading
        {
            get; set;
        }

        public bool IsLoaded
        {
            get; set;
        }

        public bool IsStandby
        {
            get; set;
        }
    }
}
