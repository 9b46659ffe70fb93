// Stands in for Bing.Maps.Map, MapType, MapLayer, Pushpin and ViewChangeStartedEventArgs of the Bing Maps control (not served): it draws no map, keeps the view it is given, and places no pixel on a location.
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Bing.Maps.Search;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace Bing.Maps
{
    public enum MapType
    {
        Road,
        Aerial,
        Birdseye,
        HighContrast,
        Empty,
    }

    public sealed class ViewChangeStartedEventArgs : EventArgs
    {
    }

    public sealed class Pushpin : Control
    {
    }

    public static class MapLayer
    {
        private static readonly ConditionalWeakTable<DependencyObject, Location> Positions = new ConditionalWeakTable<DependencyObject, Location>();

        public static Location GetPosition(DependencyObject element)
        {
            Location location;
            return Positions.TryGetValue(element, out location) ? location : null;
        }

        public static void SetPosition(DependencyObject element, Location location)
        {
            Positions.AddOrUpdate(element, location);
        }
    }

    public sealed class Map : Control
    {
        private readonly SearchManager _searchManager = new SearchManager();

        public Map()
        {
            Children = new Collection<UIElement>();
            Center = new Location();
            Bounds = new LocationRect();
        }

        public event EventHandler<PointerRoutedEventArgs> PointerPressedOverride;
        public event EventHandler<PointerRoutedEventArgs> PointerReleasedOverride;
        public event EventHandler<PointerRoutedEventArgs> PointerCanceledOverride;
        public event EventHandler<PointerRoutedEventArgs> PointerCaptureLostOverride;
        public event EventHandler<TappedRoutedEventArgs> TappedOverride;
        public event EventHandler<ViewChangeStartedEventArgs> ViewChangeStarted;

        public Collection<UIElement> Children { get; private set; }

        public MapType MapType { get; set; }

        public Location Center { get; private set; }

        public double ZoomLevel { get; private set; }

        /// <summary>
        /// Bounds stays the empty LocationRect made in the constructor whatever view is set, while
        /// the real map reports the area in view.
        /// </summary>
        public LocationRect Bounds { get; private set; }

        public SearchManager SearchManager
        {
            get { return _searchManager; }
        }

        public void SetView(Location center)
        {
            SetView(center, ZoomLevel, TimeSpan.Zero);
        }

        public void SetView(Location center, double zoomLevel)
        {
            SetView(center, zoomLevel, TimeSpan.Zero);
        }

        /// <summary>
        /// The duration is ignored and the view changes at once, while the real map animates over
        /// the given time.
        /// </summary>
        public void SetView(Location center, double zoomLevel, TimeSpan duration)
        {
            ViewChangeStarted?.Invoke(this, new ViewChangeStartedEventArgs());
            Center = center;
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// No map is drawn, so no pixel lies on a location.
        /// </summary>
        public bool TryPixelToLocation(Point pixel, out Location location)
        {
            location = null;
            return false;
        }
    }
}
