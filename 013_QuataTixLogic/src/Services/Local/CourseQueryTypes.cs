/*
 * Bit flags for course queries, with Unknown as 0. For example, IsOwn | IsArchive combines 1 and 4
 * into 5.
 */
using System;

namespace QuataTix.Logic.Services.Local
{
    [Flags]
    public enum CourseQueryTypes
    {
        Unknown = 0,
        IsOwn = 1 << 0,
        InSchool = 1 << 1,
        IsArchive = 1 << 2
    }
}
