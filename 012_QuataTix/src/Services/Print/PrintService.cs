using System;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace QuataTix.Services.Print
{
    /// <summary>
    /// Behaviors related to printing.
    /// </summary>
    public interface IPrintService
    {
        /// <summary>
        /// Returns whether printing will work.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Registers callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns>Effective duration of callback.</returns>
        IDisposable PushCallback(IPrintCallback callback);
    }

    /// <summary>
    /// Specifies printing range.
    /// </summary>
    public enum PrintRange
    {
        /// <summary>
        /// All pages.
        /// </summary>
        All,

        /// <summary>
        /// Current page selection.
        /// </summary>
        /// <remarks>
        /// Not implemented yet.
        /// </remarks>
        Current,

        /// <summary>
        /// Selected range.
        /// </summary>
        /// <remarks>
        /// Not implemented yet.
        /// </remarks>
        SelectRange,
    }
}
