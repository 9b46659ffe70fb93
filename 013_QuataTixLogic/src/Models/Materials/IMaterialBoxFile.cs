/*
 * Shared shape of file entries: a name that can be renamed and a read-only timestamp.
 */
using System;

namespace QuataTix.Logic.Models.Materials
{
    public partial interface IMaterialBoxFile
    {
        string Name { get; set; }

        DateTimeOffset Timestamp { get; }
    }
}
