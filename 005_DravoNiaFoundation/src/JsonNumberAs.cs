/*
 * Numeric target types: signed and unsigned integers from 8 to 64 bits, plus 32-bit and 64-bit
 * floats.
 */
#region

#endregion

namespace DravoNia.Foundation
{
    public enum JsonNumberAs
    {
        Int8,
        Int16,
        Int32,
        Int64,
        UInt8,
        UInt16,
        UInt32,
        UInt64,
        Float32,
        Float64,
    }
}
