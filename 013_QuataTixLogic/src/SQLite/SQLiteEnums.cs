using System;

namespace SQLite
{
    /// <summary>
    /// Flags passed when the SQLite database is opened; combine with bitwise OR.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 0x01,
        ReadWrite = 0x02,
        Create = 0x04,

        /// <summary>
        /// NoMutex and FullMutex choose the threading mode and should not be set together.
        /// </summary>
        NoMutex = 0x8000,
        FullMutex = 0x10000,

        SharedCache = 0x20000,
        PrivateCache = 0x40000,
        /// <summary>
        /// Protection values share one bit field, so only one of them can be set.
        /// </summary>
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }

    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        /// Options used when a table is created from a mapped type.
        /// </summary>
        None = 0,
        ImplicitPK = 1, // create a primary key for field with ID as the name
        ImplicitIndex = 2, // create an index for fields with column name ending with Id
        /// <summary>
        /// Value 3 is ImplicitPK and ImplicitIndex combined, 1 | 2.
        /// </summary>
        AllImplicit = 3, // do both above
        AutoIncPK = 4 // force PK field to be auto inc
    }
}
