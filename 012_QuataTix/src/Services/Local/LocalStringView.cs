namespace QuataTix.Services.Local
{
    /// <summary>
    /// ローカル データベースの文字列値を保持する一時的なビューを提供します。
    /// </summary>
    public sealed class LocalStringView
    {
        /// <summary>
        /// Target for single-column string queries; the selected column must be named Value to map
        /// here.
        /// </summary>
        public string Value { get; set; }
    }
}
