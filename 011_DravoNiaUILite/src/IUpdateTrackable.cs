using System;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 更新追跡のインターフェースを提供します。
    /// </summary>
    public interface IUpdateTrackable
    {
        /// <summary>
        /// コンテンツのタイムスタンプを取得します。
        /// </summary>
        DateTime ContentTimestamp { get; }

        /// <summary>
        /// 検証のタイムスタンプを取得します。
        /// </summary>
        DateTime ValidationTimestamp { get; }
    }
}
