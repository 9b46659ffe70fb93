/*
 * A Bing Maps pin control that the user can drag, keeping the spot where it was grabbed under the
 * pointer. A press records, per pointer, the latitude and longitude offset between the pin and the
 * touched location, then captures the pointer. Each move places the pin at the pointer's map
 * location plus that offset. Release, cancel or capture loss all go through EndDrag, which places
 * the pin one last time and forgets the pointer. The Map is found by walking up the visual tree
 * and is cached once found. DragStart is raised on the first move and DragEnd when a drag that
 * moved ends, while IsSelected switches the template between the "Selected" and "NotSelected"
 * visual states.
 */
namespace QuataTix.Views.Controls
{
    using System;
    using System.Collections.Generic;
    using Bing.Maps;
    using DravoNia.UI;
    using Windows.Foundation;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Markup;
    using Windows.UI.Xaml.Media;

    /// <summary>
    /// Content written between the control's XAML tags sets InfoBoxText.
    /// </summary>
    [ContentProperty(Name = nameof(InfoBoxText))]
    public sealed class DraggablePin : Control
    {
        public static readonly DependencyProperty IsInfoBoxTextModifiedProperty =
            DependencyProperty.Register(nameof(IsInfoBoxTextModified), typeof (bool), typeof (DraggablePin), new PropertyMetadata(false));

        public bool IsInfoBoxTextModified
        {
            get { return (bool) GetValue(IsInfoBoxTextModifiedProperty); }
            set { SetValue(IsInfoBoxTextModifiedProperty, value); }
        }

        public static readonly DependencyProperty InfoBoxTextProperty =
            DependencyProperty.Register(nameof(InfoBoxText), typeof (string), typeof (DraggablePin), new PropertyMetadata(null));

        public string InfoBoxText
        {
            get { return (string) GetValue(InfoBoxTextProperty); }
            set { SetValue(InfoBoxTextProperty, value); }
        }

        /// <summary>
        /// Defaults to false, and while false every press is ignored, so the pin never moves.
        /// </summary>
        public static readonly DependencyProperty DraggableProperty =
            DependencyProperty.Register(nameof(Draggable), typeof (bool), typeof (DraggablePin), new PropertyMetadata(false));

        public bool Draggable
        {
            get { return (bool) GetValue(DraggableProperty); }
            set { SetValue(DraggableProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleInfoBoxProperty =
            DependencyProperty.Register(nameof(IsVisibleInfoBox), typeof (bool), typeof (DraggablePin), new PropertyMetadata(false));

        public bool IsVisibleInfoBox
        {
            get { return (bool) GetValue(IsVisibleInfoBoxProperty); }
            set { SetValue(IsVisibleInfoBoxProperty, value); }
        }

        /// <summary>
        /// Stays null until a Map ancestor is found, and after that it is never cleared.
        /// </summary>
        private Map _map;
        /// <summary>
        /// One flag shared by all tracked pointers: it is set on the first move and cleared by
        /// whichever pointer's drag ends first.
        /// </summary>
        private bool _isDragged;
        /// <summary>
        /// Maps each dragging pointer to the offset from the pointer's location to the pin, stored
        /// as a Location, and uses the comparer given in the constructor.
        /// </summary>
        private readonly Dictionary<Pointer, Location> _draggingPointers;
        
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof (bool), typeof (DraggablePin), new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as DraggablePin;
            if (sender == null) {
                return;
            }
            sender.UpdateSelectedState();
        }
        
        /// <summary>
        /// Called from the property callback and from OnApplyTemplate, so a value set before the
        /// template exists still gets its state.
        /// </summary>
        private void UpdateSelectedState()
        {
            if (this.IsSelected) {
                VisualStateManager.GoToState(this, "Selected", true);
            } else {
                VisualStateManager.GoToState(this, "NotSelected", true);
            }
        }
        
        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public event TypedEventHandler<DraggablePin, Location> DragStart;
        public event TypedEventHandler<DraggablePin, Location> DragEnd;

        public DraggablePin()
        {
            DefaultStyleKey = typeof (DraggablePin);
            _draggingPointers = new Dictionary<Pointer, Location>(new PointerEqualityComparer());
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateSelectedState();
        }

        /// <summary>
        /// The search starts at the parent, not at the pin itself, and returns null when no
        /// ancestor is a Map, for example before the pin is in the tree.
        /// </summary>
        private Map FindMap()
        {
            DependencyObject node = this;
            do {
                node = VisualTreeHelper.GetParent(node);
            } while (node != null && !(node is Map));
            return node as Map;
        }

        /// <summary>
        /// Only a found map is cached, so each call made while none is found searches the tree
        /// again.
        /// </summary>
        private Map ResolveMap()
        {
            if (_map != null) {
                return _map;
            }
            _map = FindMap();
            return _map;
        }

        protected override void OnPointerPressed(PointerRoutedEventArgs e)
        {
            base.OnPointerPressed(e);

            if (!Draggable) {
                return;
            }

            // A second press from a pointer already dragging is ignored, so its stored offset is
            // kept.
            if (_draggingPointers.ContainsKey(e.Pointer)) {
                return; // already dragging with the pointer
            }

            Map map = ResolveMap();
            if (map == null) {
                return;
            }
            Point point = e.GetCurrentPoint(map).Position;
            Location location;
            // A press outside the map's surface has no location, so it is left unhandled and no
            // drag starts.
            if (!map.TryPixelToLocation(point, out location)) {
                return;
            }

            e.Handled = true;

            Location pinPosition = MapLayer.GetPosition(this);
            // For a pin at (47.60, -122.30) pressed at (47.61, -122.31), the offset is (-0.01,
            // 0.01), and moving the pointer to (47.70, -122.40) places the pin at (47.69,
            // -122.39).
            double deltaLatitude = pinPosition.Latitude - location.Latitude;
            double deltaLongitude = pinPosition.Longitude - location.Longitude;
            var delta = new Location(deltaLatitude, deltaLongitude);
            _draggingPointers.Add(e.Pointer, delta);

            // Capture keeps move and release events coming here even after the pointer leaves the
            // pin's bounds.
            CapturePointer(e.Pointer);
        }

        protected override void OnPointerMoved(PointerRoutedEventArgs e)
        {
            base.OnPointerMoved(e);

            if (!_draggingPointers.ContainsKey(e.Pointer)) {
                return; // not dragging with the pointer
            }

            e.Handled = true;

            Map map = ResolveMap();
            if (map == null) {
                // A pointer is tracked only after a map was found and cached at press, so this is
                // not expected to be reached.
                throw new InvalidOperationException();
            }
            Point point = e.GetCurrentPoint(map).Position;
            Location location;
            // A move off the map leaves the pin where it was, and the drag goes on.
            if (!map.TryPixelToLocation(point, out location)) {
                return;
            }

            Location delta = _draggingPointers[e.Pointer];
            double latitude = location.Latitude + delta.Latitude;
            double longitude = location.Longitude + delta.Longitude;
            var newLocation = new Location(latitude, longitude);
            MapLayer.SetPosition(this, newLocation);

            // DragStart is raised once per drag with the pin's new position; a press and release
            // with no move on the map raises neither event.
            if (!_isDragged) {
                _isDragged = true;
                var handler = DragStart;
                if (handler != null) {
                    handler(this, newLocation);
                }
            }
        }

        /// <summary>
        /// Callers must first check that the pointer is tracked, since the dictionary indexer below
        /// throws for an unknown pointer.
        /// </summary>
        private void EndDrag(PointerRoutedEventArgs e)
        {
            Map map = ResolveMap();
            if (map == null) {
                throw new InvalidOperationException();
            }
            Point point = e.GetCurrentPoint(map).Position;
            Location location;
            // If the final point is off the map, the pin keeps its last position and the drag
            // still ends.
            Location newLocation = MapLayer.GetPosition(this);
            if (map.TryPixelToLocation(point, out location)) {
                var delta = _draggingPointers[e.Pointer];
                var latitude = location.Latitude + delta.Latitude;
                var longitude = location.Longitude + delta.Longitude;
                newLocation = new Location(latitude, longitude);
                MapLayer.SetPosition(this, newLocation);
            }

            // DragEnd is raised only if a move set the flag.
            if (_isDragged) {
                _isDragged = false;
                var handler = DragEnd;
                if (handler != null) {
                    handler(this, newLocation);
                }
            }

            // Because the entry is removed before capture is released, any capture-lost event
            // raised later for this pointer finds no entry and cannot end the drag twice.
            _draggingPointers.Remove(e.Pointer);
            ReleasePointerCapture(e.Pointer);
        }

        protected override void OnPointerReleased(PointerRoutedEventArgs e)
        {
            base.OnPointerReleased(e);

            if (!_draggingPointers.ContainsKey(e.Pointer)) {
                return; // not dragging with the pointer
            }

            e.Handled = true;
            EndDrag(e);
        }

        protected override void OnPointerCanceled(PointerRoutedEventArgs e)
        {
            base.OnPointerCanceled(e);

            if (!_draggingPointers.ContainsKey(e.Pointer)) {
                return; // not dragging with the pointer
            }

            e.Handled = true;
            EndDrag(e);
        }

        /// <summary>
        /// Losing capture, for example to another element, ends the drag just as a release does.
        /// </summary>
        protected override void OnPointerCaptureLost(PointerRoutedEventArgs e)
        {
            base.OnPointerCaptureLost(e);

            if (!_draggingPointers.ContainsKey(e.Pointer)) {
                return; // not dragging with the pointer
            }

            e.Handled = true;
            EndDrag(e);
        }
    }
}
