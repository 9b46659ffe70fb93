/*
 * Wraps a Bing Maps MapControl so the user can drop, drag, title and delete pins, show the device
 * position, and save or restore the view as a MapLayout. Initialization waits until the control
 * has a positive size, IsActive is true and it has not been unloaded. It then either restores
 * InitialLayout (mode, centre, zoom, annotations) or centres on the current location. A pointer
 * press starts a one-second timer that the other pointer events and view changes stop; if the
 * timer ticks, the press location is reverse-geocoded into a new selected pin. The selected pin's
 * title is edited through MarkerTextBox, and GetCurrentLayout reads the pins back from _markers.
 * Unload cancels the shared token context, and most handlers check _isUnloaded before doing
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.Web.Http;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Bing.Maps;
using Bing.Maps.Search;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Map;
using QuataTix.UI;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.UI.Xaml;
using MapLocation = QuataTix.Models.Cards.Contents.MapLocation;
using DravoNia.UI;
using QuataTix.Services.Sessions.Dispensers;

namespace QuataTix.Views.Controls
{
    public sealed partial class BingMapView : IMapView
    {
        /// <summary>
        /// Zoom used when centring on the device position at start-up, on a search result, or from
        /// the location button when the map is zoomed out below level 4.
        /// </summary>
        private const double DefaultZoomLevel = 15;

        /// <summary>
        /// Set once in Unloaded and never cleared, so every handler and post-await continuation
        /// that checks it stops for good.
        /// </summary>
        private bool _isUnloaded;

        /// <summary>
        /// Set by the first SizeChanged with positive width and height; it is one of the conditions
        /// in ShouldInitializeMap.
        /// </summary>
        private bool _isSizeAvailable;
        /// <summary>
        /// Blocks repeated initialization and gates the pointer, tap and aerial handlers until the
        /// first view has been set.
        /// </summary>
        private bool _isMapInitialized;
        /// <summary>
        /// Hands out tokens for geolocation and geocoding calls; Unloaded cancels them all at once.
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();

        /// <summary>
        /// Created lazily by TryGetCurrentLocationAsync; its PositionChanged subscription is
        /// dropped on unload.
        /// </summary>
        private Geolocator _geolocator;

        /// <summary>
        /// One-second long-press timer: started on pointer press, stopped by release, cancel,
        /// capture loss or a view change, so a tick means the pointer stayed down on a still map.
        /// </summary>
        private DispatcherTimer _longPressTimer;
        /// <summary>
        /// Busy while a long-press pin is being added; pointer presses are ignored during that time
        /// so a second long press cannot start.
        /// </summary>
        private readonly ProcessState _longPressHandleState = new ProcessState();
        /// <summary>
        /// Set after a long-press pin has been added and reset on the next press; the map tap
        /// handler reads it so the tap ending a long press does not clear the new selection.
        /// </summary>
        private bool _longPressProcceeded;
        /// <summary>
        /// Map location under the pointer at press time; the timer tick places the pin here.
        /// </summary>
        private Location _pressStartLocation;

        /// <summary>
        /// Stays false until the location button succeeds, so PositionChanged updates are ignored
        /// before then.
        /// </summary>
        private bool _showCurrentLocation;
        /// <summary>
        /// Single pin marking the device position, created by whichever of the location button or
        /// PositionChanged runs first; it is not in _markers, so it is never saved.
        /// </summary>
        private Pushpin _currentLocationPin;
        /// <summary>
        /// Guards against overlapping geolocation requests; a second request made while one is
        /// running returns null.
        /// </summary>
        private readonly ProcessState _currentLocationUpdateState = new ProcessState();

        /// <summary>
        /// Pin whose title is shown in MarkerTextBox; SelectMarker keeps at most one pin with
        /// IsSelected set.
        /// </summary>
        private DraggablePin _selectedMarker;

        private InputPane _inputPane;

        /// <summary>
        /// Every pin added by AddMarker until RemoveSelectedMarker takes it out; GetCurrentLayout
        /// saves exactly these.
        /// </summary>
        private readonly HashSet<DraggablePin> _markers = new HashSet<DraggablePin>();
        private HttpClient _httpClient;
        /// <summary>
        /// True between Showing and Hiding of the on-screen keyboard; while set, BottomPadding
        /// changes are not pushed to the panels.
        /// </summary>
        private bool _isInputPaneShown;

        public static readonly DependencyProperty BottomPaddingProperty =
            DependencyProperty.Register(
                "BottomPadding",
                typeof(double),
                typeof(BingMapView),
                new PropertyMetadata(
                    0d,
                    OnBottomPaddingPropertyChanged));

        /// <summary>
        /// Changes smaller than 1e-10 count as no change, so the panels are not updated for values
        /// that are equal in effect.
        /// </summary>
        private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            var newValue = (double)e.NewValue;
            if (e.OldValue != null)
            {
                var oldValue = (double)e.OldValue;
                if (Math.Abs(newValue - oldValue) < 1e-10)
                {
                    return;
                }
            }

            var sender = d as BingMapView;
            if (sender == null)
            {
                return;
            }
            sender.BottomPaddingChanged();
        }

        /// <summary>
        /// While the keyboard is up, the keyboard panel owns the bottom space; _inputPane_Hiding
        /// restores BottomPadding on the padding panel afterwards.
        /// </summary>
        private void BottomPaddingChanged()
        {
            if (_isInputPaneShown)
            {
                return;
            }
            BottomPaddingPlaceResevePanel.BottomReservedHeight = BottomPadding;
            BottomReservedHeight.Value2 = BottomPadding;
        }

        public double BottomPadding
        {
            get { return (double)GetValue(BottomPaddingProperty); }
            set { SetValue(BottomPaddingProperty, value); }
        }

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(
                "IsActive",
                typeof(bool),
                typeof(BingMapView),
                new PropertyMetadata(false, OnIsActivePropertyChanged));

        /// <summary>
        /// Runs InitializeMap whether the new value is true or false; ShouldInitializeMap then
        /// rejects the call unless IsActive is true.
        /// </summary>
        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as BingMapView;
            if (sender == null)
            {
                return;
            }
            if (e.NewValue == null)
            {
                return;
            }
            sender.InitializeMap();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly DependencyProperty InitialLayoutProperty =
            DependencyProperty.Register(
                "InitialLayout",
                typeof(MapLayout),
                typeof(BingMapView),
                new PropertyMetadata(null, OnInitialLayoutPropertyChanged));

        /// <summary>
        /// A non-null layout retries initialization, but once the map is initialized, setting a new
        /// layout has no effect because ShouldInitializeMap fails.
        /// </summary>
        private static void OnInitialLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as BingMapView;
            if (sender == null)
            {
                return;
            }
            if (e.NewValue == null)
            {
                return;
            }
            sender.InitializeMap();
        }

        public MapLayout InitialLayout
        {
            get { return (MapLayout)GetValue(InitialLayoutProperty); }
            set { SetValue(InitialLayoutProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleInfoBoxProperty =
            DependencyProperty.Register(
                "IsVisibleInfoBox",
                typeof(bool),
                typeof(BingMapView),
                new PropertyMetadata(true));

        public bool IsVisibleInfoBox
        {
            get { return (bool)GetValue(IsVisibleInfoBoxProperty); }
            set { SetValue(IsVisibleInfoBoxProperty, value); }
        }

        public static readonly DependencyProperty IsAerialProperty =
            DependencyProperty.Register(
                "IsAerial",
                typeof(bool),
                typeof(BingMapView),
                new PropertyMetadata(false, OnIsAerialPropertyChanged));

        private static void OnIsAerialPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as BingMapView;
            if (sender == null)
            {
                return;
            }
            if (e.NewValue == null)
            {
                return;
            }
            sender.OnIsAerialChanged();
        }

        /// <summary>
        /// Before initialization nothing is applied; SetMapMode later sets both MapType and
        /// IsAerial from the restored mode.
        /// </summary>
        private void OnIsAerialChanged()
        {
            if (!_isMapInitialized)
            {
                return;
            }
            MapControl.MapType = IsAerial
                ? MapType.Aerial
                : MapType.Road;
        }

        public bool IsAerial
        {
            get { return (bool)GetValue(IsAerialProperty); }
            set { SetValue(IsAerialProperty, value); }
        }

        public ICommand ToggleVisibleInfoBoxCommand { get; private set; }

        public BingMapView()
        {
            InitializeComponent();
            // Sets the long-press threshold: the pointer must stay down for one second with no
            // view change.
            _longPressTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _longPressTimer.Tick += _longPressTimer_Tick;
            ToggleVisibleInfoBoxCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleInfoBox);
            // The input pane belongs to the current view, so it is fetched on Loaded, and Unloaded
            // unhooks the same instance.
            Loaded += (sender, e) =>
            {
                _inputPane = InputPane.GetForCurrentView();
                _inputPane.Showing += _inputPane_Showing;
                _inputPane.Hiding += _inputPane_Hiding;
            };
            // The unload ends the view for good: pending lookups are cancelled and no handler acts any more.
            Unloaded += (sender, e) =>
            {
                _isUnloaded = true;
                _longPressTimer.Stop();
                _cancellationTokenContext.Cancel();
                _inputPane.Showing -= _inputPane_Showing;
                _inputPane.Hiding -= _inputPane_Hiding;
                if (_geolocator != null) _geolocator.PositionChanged -= _geolocator_PositionChanged;
            };
        }

        /// <summary>
        /// Zero-sized layouts are ignored; the first real size enables initialization, which still
        /// waits for IsActive.
        /// </summary>
        private void BingMapView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width <= 0d || e.NewSize.Height <= 0d)
            {
                return;
            }

            _isSizeAvailable = true;
            InitializeMap();
        }

        /// <summary>
        /// Only a hide that follows our own Showing handling is undone: the keyboard space is
        /// released and the padding comes back.
        /// </summary>
        private void _inputPane_Hiding(InputPane sender, InputPaneVisibilityEventArgs args)
        {
            if (!_isInputPaneShown)
            {
                return;
            }
            _isInputPaneShown = false;
            InputPaneReservePanel.BottomReservedHeight = 0;
            BottomPaddingPlaceResevePanel.BottomReservedHeight = BottomPadding;
        }

        /// <summary>
        /// If something else already brought the focused element into view, this handler leaves the
        /// layout alone; otherwise it claims that job and swaps the padding for the keyboard
        /// height.
        /// </summary>
        private void _inputPane_Showing(InputPane sender, InputPaneVisibilityEventArgs args)
        {
            if (args.EnsuredFocusedElementInView)
            {
                return;
            }
            _isInputPaneShown = true;
            args.EnsuredFocusedElementInView = true;
            BottomPaddingPlaceResevePanel.BottomReservedHeight = 0;
            InputPaneReservePanel.BottomReservedHeight = InputPaneUtils.GetInputPaneHeight(args);
        }

        /// <summary>
        /// The timer is stopped first so one press yields at most one pin, and the busy state keeps
        /// new presses out while the reverse geocode is awaited. _longPressProcceeded is set only
        /// after the pin has been added.
        /// </summary>
        private async void _longPressTimer_Tick(object sender, object e)
        {
            try
            {
                if (_isUnloaded)
                {
                    return;
                }
                _longPressTimer.Stop();

                using (_longPressHandleState.BeginProcessing())
                using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                {
                    await AddMarkerAtPressedLocationAsync(cancellationTokenProvider.Token);

                    _longPressProcceeded = true;
                }
            }
            catch (Exception exception)
            {
                App.ExceptionHandlingService.HandleException(exception);
            }
        }

        private void ToggleVisibleInfoBox()
        {
            IsVisibleInfoBox = !IsVisibleInfoBox;
        }

        /// <summary>
        /// The geocode is limited to the map's current visible bounds. On an error the result
        /// carries the error flag and message with null results; otherwise each returned entry
        /// becomes a name plus coordinates.
        /// </summary>
        public async Task<QueryLocationResultSet> QueryLocationAsync(
            string query,
            CancellationToken token)
        {
            var options = new GeocodeRequestOptions(query)
            {
                Bounds = new LocationRect(MapControl.Bounds)
            };

            var response = await MapControl.SearchManager.GeocodeAsync(options).AsTask(token);

            if (response.HasError)
            {
                return new QueryLocationResultSet(true, response.ErrorMessage, null);
            }

            return new QueryLocationResultSet(
                false,
                null,
                response.LocationData.Select(
                    entry =>
                        new QueryLocationResult(
                            entry.Name,
                            new MapLocation(entry.Location.Latitude, entry.Location.Longitude))));
        }

        /// <summary>
        /// Reverse-geocodes the press location and titles the pin with the first result's name, or
        /// with an empty string on an error or no results. IsTitleModified is false, so a later
        /// drag may replace the title, and the new pin becomes selected.
        /// </summary>
        private async Task AddMarkerAtPressedLocationAsync(CancellationToken token)
        {
            if (_isUnloaded)
            {
                return;
            }
            var options = new ReverseGeocodeRequestOptions(_pressStartLocation);
            var response = await MapControl.SearchManager.ReverseGeocodeAsync(options).AsTask(token);
            // Unload can happen during the await, so the check is repeated before touching the
            // map.
            if (_isUnloaded)
            {
                return;
            }
            var title = string.Empty;
            if (!response.HasError && response.LocationData != null && response.LocationData.Count > 0)
            {
                title = response.LocationData[0].Name;
            }
            var pushpin = AddMarker(new MapAnnotation
            {
                Location = new MapLocation(_pressStartLocation.Latitude, _pressStartLocation.Longitude),
                Title = title,
                IsTitleModified = false
            });
            SelectMarker(pushpin);
        }

        /// <summary>
        /// A pin whose title the user never edited is re-titled from its new position. Either way,
        /// the pin is moved to the end of Children so it draws above the other pins.
        /// </summary>
        private async void marker_DragEnd(DraggablePin sender, Location args)
        {
            try
            {
                if (_isUnloaded || _selectedMarker == null)
                {
                    return;
                }
                using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                {
                    if (!_selectedMarker.IsInfoBoxTextModified)
                    {
                        var options = new ReverseGeocodeRequestOptions(MapLayer.GetPosition(_selectedMarker));
                        var response = await MapControl.SearchManager.ReverseGeocodeAsync(options).AsTask(cancellationTokenProvider.Token);
                        // Unload or deselection may happen during the await, so both are checked
                        // again before _selectedMarker is used.
                        if (_isUnloaded || _selectedMarker == null)
                        {
                            return;
                        }
                        var name = string.Empty;
                        if (!response.HasError && response.LocationData != null && response.LocationData.Count > 0)
                        {
                            name = response.LocationData[0].Name;
                        }
                        _selectedMarker.InfoBoxText = name;
                        MarkerTextBox.Text = _selectedMarker.InfoBoxText;
                    }
                    // Bring marker forward.
                    MapControl.Children.Remove(_selectedMarker);
                    MapControl.Children.Add(_selectedMarker);
                }
            }
            catch (Exception exception)
            {
                App.ExceptionHandlingService.HandleException(exception);
            }
        }

        /// <summary>
        /// Selecting on drag start makes DragEnd act on the dragged pin; an already selected pin
        /// needs nothing.
        /// </summary>
        private void marker_DragStart(DraggablePin sender, Location args)
        {
            if (_isUnloaded || sender.IsSelected)
            {
                return;
            }
            SelectMarker(sender);
        }

        private void marker_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (_isUnloaded)
            {
                return;
            }

            var pushpin = sender as DraggablePin;
            if (pushpin == null)
            {
                return;
            }
            SelectMarker(pushpin);
            // Bring the selected custom pin pushpin by removing and adding 
            // the pushpin back into the pushpin Children collection.
            MapControl.Children.Remove(pushpin);
            MapControl.Children.Add(pushpin);
            // Marks the routed tap as handled once the pin has been selected and raised.
            e.Handled = true;
        }

        /// <summary>
        /// Deselecting commits the text box to the old pin through ApplyMarkerTitle, which reads
        /// _selectedMarker and must therefore run before the field is reassigned. Selecting a pin
        /// fills the text box and shows the edit panel; passing null hides it and disables the box.
        /// </summary>
        private void SelectMarker(DraggablePin pushpin)
        {
            // Clean up the previous selection state.
            if (_selectedMarker != null)
            {
                _selectedMarker.IsSelected = false;
            }
            if (pushpin == null)
            {
                ApplyMarkerTitle();
            }
            _selectedMarker = pushpin;

            if (_selectedMarker != null)
            {
                _selectedMarker.IsSelected = true;
                MarkerTextBox.Text = _selectedMarker.InfoBoxText;
                MarkerTextBox.IsEnabled = true;
                PinPropertyEditPanel.IsVisibleContent = true;
            }
            else
            {
                PinPropertyEditPanel.IsVisibleContent = false;
                MarkerTextBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Puts a draggable pin for the annotation on the map and into _markers, which
        /// GetCurrentLayout saves.
        /// </summary>
        private DraggablePin AddMarker(MapAnnotation annotation)
        {
            // The initial title and its modified flag come from the annotation, so a restored
            // user-edited title is not overwritten by a later drag's reverse geocode.
            var marker = new DraggablePin
            {
                Draggable = true,
                InfoBoxText = annotation.Title,
                IsInfoBoxTextModified = annotation.IsTitleModified
            };
            MapLayer.SetPosition(marker, new Location(annotation.Location.Latitude, annotation.Location.Longitude));
            // These three subscriptions are the ones RemoveSelectedMarker unhooks.
            marker.DragStart += marker_DragStart;
            marker.DragEnd += marker_DragEnd;
            marker.Tapped += marker_Tapped;
            _markers.Add(marker);
            MapControl.Children.Add(marker);
            return marker;
        }

        /// <summary>
        /// Takes the selected pin off the map and out of _markers, and clears the selection.
        /// </summary>
        private void RemoveSelectedMarker()
        {
            var marker = _selectedMarker;
            if (marker == null)
            {
                return;
            }
            // Unhooking before removal stops the removed pin from reaching the drag and tap
            // handlers.
            marker.DragStart -= marker_DragStart;
            marker.DragEnd -= marker_DragEnd;
            marker.Tapped -= marker_Tapped;
            _markers.Remove(marker);
            MapControl.Children.Remove(marker);
            _selectedMarker = null;
            PinPropertyEditPanel.IsVisibleContent = false;
            MarkerTextBox.IsEnabled = false;
        }

        /// <summary>
        /// Position updates are marshalled onto the UI dispatcher before the map is touched. They
        /// are ignored until the location button has turned tracking on.
        /// </summary>
        private async void _geolocator_PositionChanged(Geolocator sender, PositionChangedEventArgs args)
        {
            try
            {
                await
                    Dispatcher.RunAsync(
                        CoreDispatcherPriority.Normal,
                        () =>
                        {
                            if (_isUnloaded || !_showCurrentLocation)
                            {
                                return;
                            }
                            var location = new Location(
                                args.Position.Coordinate.Point.Position.Latitude,
                                args.Position.Coordinate.Point.Position.Longitude);

                            if (_currentLocationPin == null)
                            {
                                _currentLocationPin = new Pushpin();
                                MapControl.Children.Add(_currentLocationPin);
                            }
                            MapLayer.SetPosition(_currentLocationPin, location);
                        });
            }
            catch (Exception exception)
            {
                App.ExceptionHandlingService.HandleException(exception);
            }
        }

        /// <summary>
        /// All four must hold. Example: SizeChanged arrives while IsActive is false and returns;
        /// later IsActive turns true and initialization proceeds.
        /// </summary>
        private bool ShouldInitializeMap
        {
            get
            {
                return !_isMapInitialized && !_isUnloaded && _isSizeAvailable && IsActive;
            }
        }

        private async void InitializeMap()
        {
            try
            {
                if (Windows.ApplicationModel.DesignMode.DesignModeEnabled)
                {
                    return;
                }
                if (!ShouldInitializeMap)
                {
                    return;
                }

                // With no saved layout, the map is marked initialized before the await so that
                // calls arriving during the geolocation return early. It then centres on the
                // device position with a one-second animation, and any failure is only logged.
                if (InitialLayout == null)
                {
                    SetMapMode(MapMode.Standard);
                    _isMapInitialized = true;
                    using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                    {
                        var center = await TryGetCurrentLocationAsync(false, cancellationTokenProvider.Token);
                        if (center != null)
                        {
                            MapControl.SetView(center, DefaultZoomLevel, TimeSpan.FromSeconds(1));
                        }
                    }
                }
                else
                {
                    // A saved layout is restored at once: the zoom is derived from the latitude,
                    // the longitude span and the control width, then the pins are added. The flag
                    // is set only after all annotations are placed.
                    SetMapMode(InitialLayout.Mode);
                    var center = InitialLayout.Region.Center;
                    var span = InitialLayout.Region.Span;
                    var zoomLevel = MapHelper.GetZoomLevel(
                        center.Latitude,
                        span.Longitude,
                        ActualWidth);
                    MapControl.SetView(
                        new Location(center.Latitude, center.Longitude),
                        zoomLevel,
                        TimeSpan.Zero);
                    foreach (var annotation in InitialLayout.Annotations)
                    {
                        AddMarker(annotation);
                    }
                    _isMapInitialized = true;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
        }

        /// <summary>
        /// Hybrid and Satellite both map to aerial and everything else to road. Because
        /// GetCurrentLayout saves aerial as Hybrid, a layout restored as Satellite is saved again
        /// as Hybrid.
        /// </summary>
        private void SetMapMode(MapMode mode)
        {
            switch (mode)
            {
                case MapMode.Hybrid:
                    MapControl.MapType = MapType.Aerial;
                    break;

                case MapMode.Satellite:
                    MapControl.MapType = MapType.Aerial;
                    break;

                default:
                    MapControl.MapType = MapType.Road;
                    break;
            }
            // Keeping IsAerial in step lets bindings and GetCurrentLayout see the restored mode.
            IsAerial = MapControl.MapType == MapType.Aerial;
        }

        /// <summary>
        /// Ignored while a long-press pin is still being added. A press at a pixel with no map
        /// location does not start the timer.
        /// </summary>
        private void MapControl_OnPointerPressedOverride(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized || _longPressHandleState.IsProcessing)
            {
                return;
            }
            // Restarting the timer makes the one-second count begin at this press.
            _longPressTimer.Stop();

            var point = e.GetCurrentPoint(MapControl).Position;
            Location location;
            if (!MapControl.TryPixelToLocation(point, out location))
            {
                return;
            }
            _pressStartLocation = location;
            // The flag is reset on each press so only the tap ending a long press is exempt from
            // clearing the selection.
            _longPressProcceeded = false;
            _longPressTimer.Start();
        }

        /// <summary>
        /// A pan or zoom cancels a pending long press, so pins only appear for a still press.
        /// </summary>
        private void MapControl_OnViewChangeStarted(object sender, ViewChangeStartedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized)
            {
                return;
            }
            if (_longPressTimer.IsEnabled)
            {
                _longPressTimer.Stop();
            }
        }

        /// <summary>
        /// Releasing before the tick cancels the long press.
        /// </summary>
        private void MapControl_OnPointerReleasedOverride(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized)
            {
                return;
            }
            if (_longPressTimer.IsEnabled)
            {
                _longPressTimer.Stop();
            }
        }

        /// <summary>
        /// A cancelled pointer also cancels the pending long press.
        /// </summary>
        private void MapControl_OnPointerCanceledOverride(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized)
            {
                return;
            }
            if (_longPressTimer.IsEnabled)
            {
                _longPressTimer.Stop();
            }
        }

        /// <summary>
        /// Losing pointer capture cancels the pending long press as well.
        /// </summary>
        private void MapControl_OnPointerCaptureLostOverride(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized)
            {
                return;
            }
            if (_longPressTimer.IsEnabled)
            {
                _longPressTimer.Stop();
            }
        }

        /// <summary>
        /// A tap on the map clears the selection, and so commits any pending title, unless the tap
        /// ended a long press that just placed a pin.
        /// </summary>
        private void MapControl_OnTappedOverride(
            object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (_isUnloaded || !_isMapInitialized)
            {
                return;
            }
            if (!_longPressProcceeded)
            {
                SelectMarker(null);
            }
        }

        /// <summary>
        /// Returns null if a request is already running, after unload, or on failure. Cancellation
        /// is rethrown for the caller to swallow, and showError chooses between reporting the
        /// failure to the user and logging it. The geolocator is created once and then also feeds
        /// PositionChanged.
        /// </summary>
        private async Task<Location> TryGetCurrentLocationAsync(
            bool showError,
            CancellationToken cancellationToken)
        {
            try
            {
                if (_currentLocationUpdateState.IsProcessing)
                {
                    return null;
                }
                using (_currentLocationUpdateState.BeginProcessing())
                {
                    if (_geolocator == null)
                    {
                        _geolocator = new Geolocator
                        {
                            DesiredAccuracy = PositionAccuracy.High
                        };
                        _geolocator.PositionChanged += _geolocator_PositionChanged;
                    }
                    var geoposition = await _geolocator.GetGeopositionAsync().AsTask(cancellationToken);
                    if (_isUnloaded)
                    {
                        return null;
                    }
                    return new Location(
                        geoposition.Coordinate.Point.Position.Latitude,
                        geoposition.Coordinate.Point.Position.Longitude);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                if (showError)
                {
                    App.ExceptionHandlingService.HandleException(exception);
                }
                else
                {
                    Log.WarnFormat(Log.Current(), "Failed to get geoposition. {0}", exception);
                }
                return null;
            }
        }

        /// <summary>
        /// Shows or moves the device-position pin and turns on live tracking. Below zoom level 4 it
        /// zooms to level 15; otherwise it only recentres at the current zoom.
        /// </summary>
        private async void CurrentLocationButton_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                if (_isUnloaded || !_isMapInitialized)
                {
                    return;
                }
                using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
                {
                    var currentLocation =
                        await TryGetCurrentLocationAsync(true, cancellationTokenProvider.Token);
                    if (currentLocation == null)
                    {
                        return;
                    }

                    if (_currentLocationPin == null)
                    {
                        _currentLocationPin = new Pushpin();
                        MapControl.Children.Add(_currentLocationPin);
                    }
                    MapLayer.SetPosition(_currentLocationPin, currentLocation);

                    _showCurrentLocation = true;

                    if (MapControl.ZoomLevel < 4)
                    {
                        MapControl.SetView(currentLocation, DefaultZoomLevel);
                    }
                    else
                    {
                        MapControl.SetView(currentLocation);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                App.ExceptionHandlingService.HandleException(exception);
            }
        }

        /// <summary>
        /// While editing, the submit button takes the delete button's place.
        /// </summary>
        private void MarkerTextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (_isUnloaded)
            {
                return;
            }
            MarkerDeleteButton.Visibility = Visibility.Collapsed;
            MarkerSubmitButton.Visibility = Visibility.Visible;
        }

        private void MarkerTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (_isUnloaded)
            {
                return;
            }
            // Moving focus to the control itself ensures the text box no longer holds focus before
            // the title is committed.
            Focus(FocusState.Programmatic);

            MarkerDeleteButton.Visibility = Visibility.Visible;
            MarkerSubmitButton.Visibility = Visibility.Collapsed;

            if (!_isMapInitialized)
            {
                return;
            }
            ApplyMarkerTitle();
        }

        /// <summary>
        /// The pin changes only when the text differs. Once edited, IsInfoBoxTextModified stops
        /// later drags from replacing the title by reverse geocoding.
        /// </summary>
        private void ApplyMarkerTitle()
        {
            if (_selectedMarker == null)
            {
                return;
            }
            if (MarkerTextBox.Text == _selectedMarker.InfoBoxText)
            {
                return;
            }
            _selectedMarker.IsInfoBoxTextModified = true;
            _selectedMarker.InfoBoxText = MarkerTextBox.Text;
        }

        private void MarkerSubmitButton_OnTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (_isUnloaded)
            {
                return;
            }
            // Moving focus off the text box raises its LostFocus handler, which commits the title.
            Focus(FocusState.Programmatic);
        }

        private void MarkerDeleteButton_OnTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (_isUnloaded)
            {
                return;
            }
            RemoveSelectedMarker();
        }

        public bool IsInitialized { get { return _isMapInitialized; } }

        public Size ContentSize
        {
            get { return RenderSize; }
        }

        /// <summary>
        /// Spans are derived from the zoom level and the control's pixel size. Pins are read from
        /// _markers, so the device-position pin is excluded, and aerial is always saved as Hybrid.
        /// </summary>
        public MapLayout GetCurrentLayout()
        {
            var center = MapControl.Center;
            var zoomLevel = MapControl.ZoomLevel;
            var region = new MapRegion(
                new MapLocation(center.Latitude, center.Longitude),
                new MapLocation(
                    MapHelper.GetLatitudeDelta(center.Latitude, zoomLevel, ActualHeight),
                    MapHelper.GetLongitudeDelta(center.Latitude, zoomLevel, ActualWidth)));
            var annotations =
                _markers
                    .Select(
                        entry =>
                        {
                            var position = MapLayer.GetPosition(entry);
                            return new MapAnnotation
                            {
                                Location = new MapLocation(position.Latitude, position.Longitude),
                                Title = entry.InfoBoxText,
                                IsTitleModified = entry.IsInfoBoxTextModified
                            };
                        })
                    .ToList();
            return new MapLayout(
                region,
                IsAerial
                    ? MapMode.Hybrid
                    : MapMode.Standard,
                annotations);
        }

        /// <summary>
        /// Centres on the result at the default zoom and adds an unselected pin titled with the
        /// result name.
        /// </summary>
        public void GoToQueryLocationResult(QueryLocationResult result)
        {
            MapControl.SetView(
                new Location(result.Location.Latitude, result.Location.Longitude),
                DefaultZoomLevel);
            AddMarker(new MapAnnotation
            {
                Location = result.Location,
                Title = result.Name
            });
        }

        /// <summary>
        /// Renders the map control into BGRA8 premultiplied pixels at 96 dpi. Content larger than
        /// MapImageSizeChecker allows is shrunk to fit 1280 by 960; otherwise it is encoded at
        /// native size. Both thumbnails are sized from the original capture dimensions and resized
        /// from the full-size pixels, not from the shrunk content.
        /// </summary>
        public async Task CaptureMapAsync(
            IRandomAccessStream contentStream,
            Guid contentBitmapEncoderId,
            IRandomAccessStream mediumThumbnailStream,
            Guid mediumThumbnailBitmapEncoderId,
            IRandomAccessStream smallThumbnailStream,
            Guid smallThumbnailBitmapEncoderId,
            CancellationToken cancellationToken)
        {
            var renderTargetBitmap = new RenderTargetBitmap();
            await renderTargetBitmap.RenderAsync(MapControl);
            var pixelBuffer = await renderTargetBitmap.GetPixelsAsync();
            var contentWidth = (uint)renderTargetBitmap.PixelWidth;
            var contentHeight = (uint)renderTargetBitmap.PixelHeight;
            var imageData = new ImageData(
                BitmapPixelFormat.Bgra8,
                BitmapAlphaMode.Premultiplied,
                contentWidth,
                contentHeight,
                96,
                96,
                pixelBuffer);
            if (MapImageSizeChecker.IsShrinkRequired(contentWidth, contentHeight))
            {
                var contentSize =
                    Math2D.ToPixelSize(Math2D.Resize(contentWidth, contentHeight, 1280d, 960d));
                await ImageUtils.ResizeAsync((int)contentSize.Width, (int)contentSize.Height, imageData, contentBitmapEncoderId, contentStream, cancellationToken);
            }
            else
            {
                await ImageUtils.EncodeAsync(imageData, contentBitmapEncoderId, contentStream, cancellationToken);
            }

            var mediumThumbnailSize = QuataTix.Models.Thumbnails.ThumbnailSpecifications.GetThumbnailRenderSize(
                ThumbnailSize.Medium,
                new Size(contentWidth, contentHeight));
            await ImageUtils.ResizeAsync((int)mediumThumbnailSize.Width, (int)mediumThumbnailSize.Height, imageData, mediumThumbnailBitmapEncoderId, mediumThumbnailStream, cancellationToken);
            var smallThumbnailSize = QuataTix.Models.Thumbnails.ThumbnailSpecifications.GetThumbnailRenderSize(
                ThumbnailSize.Small,
                new Size(contentWidth, contentHeight));
            await ImageUtils.ResizeAsync((int)smallThumbnailSize.Width, (int)smallThumbnailSize.Height, imageData, smallThumbnailBitmapEncoderId, smallThumbnailStream, cancellationToken);
        }
    }
}
