// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// フレクシブル ビューボックスのモードを表します。
    /// </summary>
    public enum FlexViewboxMode
    {
       /// <summary>
       /// 伸縮処理なし。
       /// </summary>
       None,
       /// <summary>
       /// ストレッチを使った伸縮モード。
       /// </summary>
       Stretch,
       /// <summary>
       /// スケーリングを使った伸縮モード。
       /// </summary>
       Scaling,
    }
}
