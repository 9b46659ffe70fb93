/*
 * Supplies the layout of a comparison view: screen-sharing documents, a grid size, a vertical
 * offset, extent and screen sizes, and a DateTime stamp for the layout.
 */
using DravoNia.UI.Lite;
using System;
using System.Collections.ObjectModel;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public interface IComparisonReceiverViewViewModel
    {
        bool IsShowing { get; }

        /// <summary>
        /// An ObservableCollection raises collection-change notifications, so a bound view sees
        /// items added or removed without the collection being replaced.
        /// </summary>
        ObservableCollection<ScreenSharingDocumentViewModel> Documents { get; }

        double VerticalOffset { get; }

        GridSize GridSize { get; }

        Windows.Foundation.Size ExtentSize { get; }

        DateTime LayoutTimestamp { get; }

        double ScreenWidth { get; }

        double ScreenHeight { get; }
    }
}
