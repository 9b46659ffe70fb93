/*
 * Plain exception with the standard constructors. PersonalSignedInUser throws it from each member
 * that only a generic user supports.
 */
using System;

namespace QuataTix.Logic.Models.Remote
{
    public class InvalidUserTypeException : Exception
    {
        public InvalidUserTypeException()
        {
        }

        public InvalidUserTypeException(string message) : base(message)
        {
        }

        public InvalidUserTypeException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
