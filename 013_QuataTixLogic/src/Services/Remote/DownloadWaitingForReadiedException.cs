/*
 * An exception type with empty, message and message-plus-inner constructors, each passing straight
 * to Exception and adding no data of its own.
 */
using System;

namespace QuataTix.Logic.Services.Remote
{
    public sealed class DownloadWaitingForReadiedException:Exception
    {
        public DownloadWaitingForReadiedException()
            : base()
        { }

        public DownloadWaitingForReadiedException(string message)
            : base(message)
        { }

        public DownloadWaitingForReadiedException(string message, Exception inner) 
            : base(message, inner) 
        { }
    }
}
