namespace DravoNia.Foundation
{
    /// <summary>
    /// カウンター
    /// </summary>
    /// <example>
    /// <![CDATA[
    /// var counter = new Counter(); // それぞれカウンターは独立しているので同じ値をインクリメントすることはありません。
    /// Debug.Assert(counter.Increment() == 1); // +1 -> 1
    /// Debug.Assert(counter.Increment() == 2); // +1 -> 2
    /// Debug.Assert(counter.Increment() == 3); // +1 -> 3
    /// ]]>
    /// </example>
    public sealed class Counter
    {
        /// <summary>
        /// +1インクリメントして返します。
        /// </summary>
        /// <returns></returns>
        public int Increment()
        {
            // Pre-increment, so the first call returns 1 and Current stays 0 until then. No
            // locking is done, so concurrent callers can receive the same value.
            return ++_value;
        }

        private int _value;
        public int Current { get { return _value; } }
    }

}
