// Stands in for Win2D's CanvasControl and its event arguments (Microsoft.Graphics.Canvas.UI and
// .UI.Xaml, not served): only the members the app calls. It never raises Draw and draws nothing.
using Windows.Foundation;
using Windows.UI.Xaml.Controls;

namespace Microsoft.Graphics.Canvas.UI
{
    public sealed class CanvasCreateResourcesEventArgs
    {
    }
}

namespace Microsoft.Graphics.Canvas.UI.Xaml
{
    using Microsoft.Graphics.Canvas.UI;

    public sealed class CanvasDrawEventArgs
    {
        public CanvasDrawingSession DrawingSession { get; }
    }

    public class CanvasControl : UserControl, ICanvasResourceCreator
    {
        public event TypedEventHandler<CanvasControl, CanvasDrawEventArgs> Draw;

        public event TypedEventHandler<CanvasControl, CanvasCreateResourcesEventArgs> CreateResources;

        public void Invalidate()
        {
        }
    }
}
