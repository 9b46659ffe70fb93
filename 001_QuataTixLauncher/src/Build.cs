namespace QuataTix.Launcher
{
    /// <summary>
    /// このランチャーからキックするアプリの情報など
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// このランチャーからキックする "Package.AppxManifest.xml" に書かれているアプリの名前
        /// </summary>
        public const string LaunchedAppName = "QuataTixSchool";

        /// <summary>
        /// "Package.AppxManifest.xml" の名前文字列は '必ず' 接頭辞か接尾辞を持っている
        /// 例: "LoiLoinc.51956F723A3DD.sDev", "LoiLoinc.51956F723A3DD.sDevX"
        /// である。
        /// <para>ランチャーは、目的のアプリ用のAppxパッケージを
        /// 区別する為に、このように<c>名前に指定した文字列から始まるかどうか</c>を
        /// チェックして、 目的のアプリ用のパッケージかを判定します。
        /// </para>
        /// </summary>
        public const string PackageNameBase = "LoiLoinc.51956F723A3DD.s";

        /// <summary>
        /// ランチャーの多重起動防止用のミューテックス名
        /// </summary>
        public const string MutexName = @"Global\aab2f7a4-56e5-4134-9539-f7b5937040b4";
    }
}
