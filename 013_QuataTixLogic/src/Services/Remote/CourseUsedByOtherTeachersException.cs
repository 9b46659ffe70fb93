/*
 * An exception type with empty, message and message-plus-inner constructors, each passing straight
 * to Exception and adding no data of its own.
 */
using System;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class CourseUsedByOtherTeachersException:Exception
    {
        public CourseUsedByOtherTeachersException()
            : base()
        { }

        public CourseUsedByOtherTeachersException(string message)
            : base(message)
        { }

        public CourseUsedByOtherTeachersException(string message, Exception inner) 
            : base(message, inner) 
        { }
    }
}
