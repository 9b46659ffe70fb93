/*
 * Result of one timeline fetch: the server clock, the entry list and a read position, all stored
 * as passed. Entries is the caller's list reference itself, not a copy.
 */
using System.Collections.Generic;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class Timeline2
    {
        public Timeline2(ServerClock serverClock, List<Timeline2Entry> entries, long readPosition)
        {
            ServerClock = serverClock;
            Entries = entries;
            ReadPosition = readPosition;
        }

        public ServerClock ServerClock { get; }

        public List<Timeline2Entry> Entries { get; }

        public long ReadPosition { get; }
    }
}
