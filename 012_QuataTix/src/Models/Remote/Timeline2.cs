/*
 * A timeline snapshot holding the server clock, the list of entries as passed in, and a read
 * position stored as a long.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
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
