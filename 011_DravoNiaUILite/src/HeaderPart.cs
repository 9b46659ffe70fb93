// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// ヘッダーの構成要素を表します。
    /// </summary>
    public enum HeaderPart
    {
        /// <summary>
        /// コンテント。
        /// </summary>
        Content,
        /// <summary>
        /// 左ボタン要素。
        /// </summary>
        LeftButton,
        /// <summary>
        /// 右ボタン要素。
        /// </summary>
        RightButton,
        /// <summary>
        /// 塗りつぶし。
        /// </summary>
        Fill,
    }
}
