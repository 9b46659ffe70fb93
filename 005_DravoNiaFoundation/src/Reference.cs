/*
 * Mutable holder for one value of any type, exposed through IReference; Value stays at its default
 * until set.
 */
namespace DravoNia.Foundation
{
    public sealed class Reference<TValue> : IReference<TValue>
    {
        public Reference()
        {
        }

        public Reference(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; set; }
    }
}
