// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// キャプションを保持することを示します。
    /// </summary>
    public interface ICaptionHolder
    {
        /// <summary>
        /// 表示されるキャプションが非表示になっているかどうかを示す値を取得します。
        /// </summary>
        bool IsCaptionSuppressed { get; }

        /// <summary>
        /// 表示される可能性のあるキャプションを取得します。
        /// </summary>
        string Caption { get; }
    }
}
