// Stands in for the layers, shapes, collections and enums of the Bing Maps control (Bing.Maps, not served) that the app's XAML type info names: plain declarations, they draw nothing.
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Bing.Maps
{
    public enum MapForegroundPosition { TopRight, TopLeft, BottomRight, BottomLeft }

    public enum PreloadArea { None, Small, Medium, Large }

    public enum MapViewRestriction { None, ZoomOutToWholeWorld, MapOnly, OneWorldOnly }

    public enum PushpinOffset { TopLeft, TopCenter, TopRight, CenterLeft, Center, CenterRight, BottomLeft, BottomCenter, BottomRight }

    public sealed class MapUIElementCollection : Collection<UIElement> { }

    public sealed class MapTileLayerCollection : Collection<MapTileLayer> { }

    public sealed class MapShapeLayerCollection : Collection<MapShapeLayer> { }

    public sealed class MapShapeCollection : Collection<MapShape> { }

    public sealed class LocationCollection : Collection<Location> { }

    public sealed class LocationRectCollection : Collection<LocationRect> { }

    public sealed class MapTileLayer : DependencyObject { }

    public sealed class MapShapeLayer : DependencyObject { }

    public class MapShape : DependencyObject { }

    public class MapAddress : DependencyObject { }

    public sealed class MapItemsControl : ItemsControl { }
}
