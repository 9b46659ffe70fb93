/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * straight to the base Exception.
 */
using System;

namespace QuataTix.Models.Remote
{
    public class InvalidUserTypeException : Exception
    {
        public InvalidUserTypeException() : base() { }
        public InvalidUserTypeException(string message) : base(message) { }
        public InvalidUserTypeException(string message, Exception inner) : base(message, inner) { }
    }
}
