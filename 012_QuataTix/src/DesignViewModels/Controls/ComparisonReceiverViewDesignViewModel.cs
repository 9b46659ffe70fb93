/*
 * Implements the comparison receiver view's interface with auto-properties only. There is no
 * constructor, so Documents is null, the numbers and the size are zero, GridSize keeps its default
 * value and LayoutTimestamp is DateTime.MinValue.
 */
using System;
using System.Collections.ObjectModel;
using QuataTix.ViewModels.ScreenSharing;
using Windows.Foundation;
using Windows.Graphics.Display;
using DravoNia.UI.Lite;
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ComparisonReceiverViewDesignViewModel : IComparisonReceiverViewViewModel
    {
        public bool IsShowing { get; private set; }
        public ObservableCollection<ScreenSharingDocumentViewModel> Documents { get; private set; }
        public double VerticalOffset { get; private set; }
        public GridSize GridSize { get; private set; }
        public Size ExtentSize { get; private set; }
        public double ScreenWidth { get; private set; }
        public double ScreenHeight { get; private set; }
        public DateTime LayoutTimestamp { get; private set; }
    }
}
