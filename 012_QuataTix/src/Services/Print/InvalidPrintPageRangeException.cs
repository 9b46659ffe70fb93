/*
 * Sealed exception type that only passes a caller-supplied message to Exception.
 */
namespace QuataTix.Services.Print
{
    using System;

    public sealed class InvalidPrintPageRangeException : Exception
    {
        public InvalidPrintPageRangeException(string message) : base(message)
        {
        }
    }
}
