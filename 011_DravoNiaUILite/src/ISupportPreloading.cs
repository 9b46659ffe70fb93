// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// プレロードをサポートすることを示します。
    /// </summary>
    public interface ISupportPreloading
    {
        /// <summary>
        /// プレロードのキャンセルを通知します。
        /// </summary>
        void CancelPrepareLoading();

        /// <summary>
        /// プレロードの準備を行います。
        /// </summary>
        void PrepareLoading();
    }
}
