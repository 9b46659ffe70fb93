namespace DravoNia.Foundation
{
    /// <summary>
    /// Defines a simple ID generator.
    /// </summary>
    public sealed class IdGen
    {
        private uint _current;

        /// <summary>
        /// Generates a new ID.
        /// </summary>
        /// <returns>
        /// An ID in uint.
        /// </returns>
        public uint Next()
        {
            // The counter is incremented before it is returned, so the first ID is 1.
            _current++;

            return _current;
        }
    }
}
