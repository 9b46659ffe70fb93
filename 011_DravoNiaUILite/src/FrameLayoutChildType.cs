// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// フレーム レイアウトの子要素の種類を表します。
    /// </summary>
    public enum FrameLayoutChildType
    {
        /// <summary>
        /// コンテンツとして配置されます。
        /// </summary>
        Content,
        /// <summary>
        /// 背景として配置されます。
        /// </summary>
        Background,
    }
}
