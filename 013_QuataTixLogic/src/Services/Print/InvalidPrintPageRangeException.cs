/*
 * Exception carrying a caller-supplied message for a print page range that cannot be used.
 */
using System;


namespace QuataTix.Logic.Services.Print
{
    public sealed class InvalidPrintPageRangeException : Exception
    {
        public InvalidPrintPageRangeException(string message)
            : base(message)
        {
        }
    }
}
