/*
 * Kinds of queued web socket message: a close, an error or a text message.
 */
#region

using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;

#endregion

// ReSharper disable InconsistentNaming

namespace DravoNia.Foundation
{
    public enum QueuedWebSocketMessageType
    {
        Close,
        Error,
        Text,
    }
}
