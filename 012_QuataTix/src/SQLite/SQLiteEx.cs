using System;
using System.Linq.Expressions;

namespace SQLite
{
    /// <summary>
    /// Values match the SQLite C open flags, so they are passed to the library as they are.
    /// </summary>
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        /// <summary>
        /// NoMutex and FullMutex exclude each other; set only one.
        /// </summary>
        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,
        ProtectionComplete = 0x100000,
        ProtectionCompleteUnlessOpen = 0x200000,
        /// <summary>
        /// 0x300000 is the two bits above combined, so a flag test for either of them also matches
        /// this value.
        /// </summary>
        ProtectionCompleteUntilFirstUserAuthentication = 0x300000,
        ProtectionNone = 0x00400000
    }

    /// <summary>
    /// Bit flags that control which implicit keys and indexes are created with a table.
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        /// <summary>
        ///  使われていません。ないと等しい
        /// </summary>
        None = 0,

        /// <summary>
        /// これは使われていません。明示的な PK はおそらく数年にわたって自動的です
        /// </summary>
        ImplicitPK = 1,

        /// <summary>
        /// このフラグは、使用されている Implict* 属性が明示的に実行する
        /// </summary>
        ImplicitIndex = 1 << 1,

        /// <summary>
        /// すべての ImplictX の短縮形
        /// </summary>
        AllImplicit = ImplicitPK | ImplicitIndex,

        /// <summary>
        /// カラム >= 0 の主要キー認識整数の AutoIncrement
        /// </summary>
        AutoIncPK = 1 << 2
    }
}
