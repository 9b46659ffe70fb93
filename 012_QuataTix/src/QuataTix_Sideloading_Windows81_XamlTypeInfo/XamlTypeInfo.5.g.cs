#pragma warning disable 1591

using System;

namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private Object
        get_829_Map_SearchManager(Object instance) { return ((global::Bing.Maps.Map)instance).SearchManager; }
        private Object
        get_830_Map_TrafficManager(Object instance) { return ((global::Bing.Maps.Map)instance).TrafficManager; }
        private Object
        get_831_Map_DirectionsManager(Object instance) { return ((global::Bing.Maps.Map)instance).DirectionsManager; }
        private Object
        get_832_Map_VenueManager(Object instance) { return ((global::Bing.Maps.Map)instance).VenueManager; }
        private Object
        get_833_Map_ScaleBarPosition(Object instance) { return ((global::Bing.Maps.Map)instance).ScaleBarPosition; }
        private void
        set_833_Map_ScaleBarPosition(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).ScaleBarPosition = (global::Bing.Maps.MapForegroundPosition)Value; }
        private Object
        get_834_Map_SuppressNetworkRequests(Object instance) { return ((global::Bing.Maps.Map)instance).SuppressNetworkRequests; }
        private void
        set_834_Map_SuppressNetworkRequests(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).SuppressNetworkRequests = (System.Boolean)Value; }
        private Object
        get_835_Map_TileLayers(Object instance) { return ((global::Bing.Maps.Map)instance).TileLayers; }
        private Object
        get_836_MapTileLayer_Bounds(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).Bounds; }
        private void
        set_836_MapTileLayer_Bounds(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).Bounds = (global::Bing.Maps.LocationRectCollection)Value; }
        private Object
        get_837_LocationRect_West(Object instance) { return ((global::Bing.Maps.LocationRect)instance).West; }
        private Object
        get_838_LocationRect_Southeast(Object instance) { return ((global::Bing.Maps.LocationRect)instance).Southeast; }
        private Object
        get_839_LocationRect_South(Object instance) { return ((global::Bing.Maps.LocationRect)instance).South; }
        private Object
        get_840_LocationRect_Northwest(Object instance) { return ((global::Bing.Maps.LocationRect)instance).Northwest; }
        private Object
        get_841_LocationRect_North(Object instance) { return ((global::Bing.Maps.LocationRect)instance).North; }
        private Object
        get_842_LocationRect_East(Object instance) { return ((global::Bing.Maps.LocationRect)instance).East; }
        private Object
        get_843_LocationRect_Height(Object instance) { return ((global::Bing.Maps.LocationRect)instance).Height; }
        private void
        set_843_LocationRect_Height(Object instance, Object Value) { ((global::Bing.Maps.LocationRect)instance).Height = (System.Double)Value; }
        private Object
        get_844_LocationRect_Width(Object instance) { return ((global::Bing.Maps.LocationRect)instance).Width; }
        private void
        set_844_LocationRect_Width(Object instance, Object Value) { ((global::Bing.Maps.LocationRect)instance).Width = (System.Double)Value; }
        private Object
        get_845_LocationRect_Center(Object instance) { return ((global::Bing.Maps.LocationRect)instance).Center; }
        private void
        set_845_LocationRect_Center(Object instance, Object Value) { ((global::Bing.Maps.LocationRect)instance).Center = (global::Bing.Maps.Location)Value; }
        private Object
        get_846_MapTileLayer_FillMissingTiles(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).FillMissingTiles; }
        private void
        set_846_MapTileLayer_FillMissingTiles(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).FillMissingTiles = (System.Boolean)Value; }
        private Object
        get_847_MapTileLayer_MaxZoomLevel(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).MaxZoomLevel; }
        private void
        set_847_MapTileLayer_MaxZoomLevel(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).MaxZoomLevel = (System.Double)Value; }
        private Object
        get_848_MapTileLayer_MinZoomLevel(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).MinZoomLevel; }
        private void
        set_848_MapTileLayer_MinZoomLevel(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).MinZoomLevel = (System.Double)Value; }
        private Object
        get_849_MapTileLayer_Visible(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).Visible; }
        private void
        set_849_MapTileLayer_Visible(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).Visible = (System.Boolean)Value; }
        private Object
        get_850_MapTileLayer_ZIndex(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).ZIndex; }
        private void
        set_850_MapTileLayer_ZIndex(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).ZIndex = (System.Int32)Value; }
        private Object
        get_851_MapTileLayer_TileSource(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).TileSource; }
        private void
        set_851_MapTileLayer_TileSource(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).TileSource = (System.String)Value; }
        private Object
        get_852_MapTileLayer_Opacity(Object instance) { return ((global::Bing.Maps.MapTileLayer)instance).Opacity; }
        private void
        set_852_MapTileLayer_Opacity(Object instance, Object Value) { ((global::Bing.Maps.MapTileLayer)instance).Opacity = (System.Double)Value; }
        private Object
        get_853_Map_ShapeLayers(Object instance) { return ((global::Bing.Maps.Map)instance).ShapeLayers; }
        private Object
        get_854_MapShapeLayer_Visible(Object instance) { return ((global::Bing.Maps.MapShapeLayer)instance).Visible; }
        private void
        set_854_MapShapeLayer_Visible(Object instance, Object Value) { ((global::Bing.Maps.MapShapeLayer)instance).Visible = (System.Boolean)Value; }
        private Object
        get_855_MapShapeLayer_ZIndex(Object instance) { return ((global::Bing.Maps.MapShapeLayer)instance).ZIndex; }
        private void
        set_855_MapShapeLayer_ZIndex(Object instance, Object Value) { ((global::Bing.Maps.MapShapeLayer)instance).ZIndex = (System.Int32)Value; }
        private Object
        get_856_MapShapeLayer_Shapes(Object instance) { return ((global::Bing.Maps.MapShapeLayer)instance).Shapes; }
        private void
        set_856_MapShapeLayer_Shapes(Object instance, Object Value) { ((global::Bing.Maps.MapShapeLayer)instance).Shapes = (global::Bing.Maps.MapShapeCollection)Value; }
        private Object
        get_857_MapShape_Visible(Object instance) { return ((global::Bing.Maps.MapShape)instance).Visible; }
        private void
        set_857_MapShape_Visible(Object instance, Object Value) { ((global::Bing.Maps.MapShape)instance).Visible = (System.Boolean)Value; }
        private Object
        get_858_Map_RotationEnabled(Object instance) { return ((global::Bing.Maps.Map)instance).RotationEnabled; }
        private Object
        get_859_Map_TrafficIncidentPushpinOptions(Object instance) { return ((global::Bing.Maps.Map)instance).TrafficIncidentPushpinOptions; }
        private void
        set_859_Map_TrafficIncidentPushpinOptions(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).TrafficIncidentPushpinOptions = (global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)Value; }
        private Object
        get_860_Map_DirectionsUIEventManager(Object instance) { return ((global::Bing.Maps.Map)instance).DirectionsUIEventManager; }
        private void
        set_860_Map_DirectionsUIEventManager(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).DirectionsUIEventManager = (global::Bing.Maps.Directions.DirectionsUIEventManager)Value; }
        private Object
        get_861_Map_DirectionsRenderOptions(Object instance) { return ((global::Bing.Maps.Map)instance).DirectionsRenderOptions; }
        private void
        set_861_Map_DirectionsRenderOptions(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).DirectionsRenderOptions = (global::Bing.Maps.Directions.DirectionsRenderOptions)Value; }
        private Object
        get_862_Map_IsTransitDirectionsEnable(Object instance) { return ((global::Bing.Maps.Map)instance).IsTransitDirectionsEnable; }
        private Object
        get_863_Map_MaxZoomLevel(Object instance) { return ((global::Bing.Maps.Map)instance).MaxZoomLevel; }
        private Object
        get_864_Map_MinZoomLevel(Object instance) { return ((global::Bing.Maps.Map)instance).MinZoomLevel; }
        private Object
        get_865_Map_Culture(Object instance) { return ((global::Bing.Maps.Map)instance).Culture; }
        private void
        set_865_Map_Culture(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).Culture = (System.String)Value; }
        private Object
        get_866_Map_HomeRegion(Object instance) { return ((global::Bing.Maps.Map)instance).HomeRegion; }
        private void
        set_866_Map_HomeRegion(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).HomeRegion = (System.String)Value; }
        private Object
        get_867_Map_TargetBounds(Object instance) { return ((global::Bing.Maps.Map)instance).TargetBounds; }
        private Object
        get_868_Map_Bounds(Object instance) { return ((global::Bing.Maps.Map)instance).Bounds; }
        private Object
        get_869_Map_PreloadArea(Object instance) { return ((global::Bing.Maps.Map)instance).PreloadArea; }
        private void
        set_869_Map_PreloadArea(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).PreloadArea = (global::Bing.Maps.PreloadArea)Value; }
        private Object
        get_870_Map_ViewRestriction(Object instance) { return ((global::Bing.Maps.Map)instance).ViewRestriction; }
        private void
        set_870_Map_ViewRestriction(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).ViewRestriction = (global::Bing.Maps.MapViewRestriction)Value; }
        private Object
        get_871_Map_TargetHeading(Object instance) { return ((global::Bing.Maps.Map)instance).TargetHeading; }
        private Object
        get_872_Map_TargetZoomLevel(Object instance) { return ((global::Bing.Maps.Map)instance).TargetZoomLevel; }
        private Object
        get_873_Map_TargetCenter(Object instance) { return ((global::Bing.Maps.Map)instance).TargetCenter; }
        private Object
        get_874_Map_Heading(Object instance) { return ((global::Bing.Maps.Map)instance).Heading; }
        private void
        set_874_Map_Heading(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).Heading = (System.Double)Value; }
        private Object
        get_875_Map_ZoomLevel(Object instance) { return ((global::Bing.Maps.Map)instance).ZoomLevel; }
        private void
        set_875_Map_ZoomLevel(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).ZoomLevel = (System.Double)Value; }
        private Object
        get_876_Map_Center(Object instance) { return ((global::Bing.Maps.Map)instance).Center; }
        private void
        set_876_Map_Center(Object instance, Object Value) { ((global::Bing.Maps.Map)instance).Center = (global::Bing.Maps.Location)Value; }
        private Object
        get_877_Map_MetersPerPixel(Object instance) { return ((global::Bing.Maps.Map)instance).MetersPerPixel; }
        private Object
        get_878_BingMapView_BottomPadding(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).BottomPadding; }
        private void
        set_878_BingMapView_BottomPadding(Object instance, Object Value) { ((global::QuataTix.Views.Controls.BingMapView)instance).BottomPadding = (System.Double)Value; }
        private Object
        get_879_BingMapView_IsActive(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).IsActive; }
        private void
        set_879_BingMapView_IsActive(Object instance, Object Value) { ((global::QuataTix.Views.Controls.BingMapView)instance).IsActive = (System.Boolean)Value; }
        private Object
        get_880_BingMapView_InitialLayout(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).InitialLayout; }
        private void
        set_880_BingMapView_InitialLayout(Object instance, Object Value) { ((global::QuataTix.Views.Controls.BingMapView)instance).InitialLayout = (global::QuataTix.Models.Cards.Contents.MapLayout)Value; }
        private Object
        get_881_BingMapView_IsVisibleInfoBox(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).IsVisibleInfoBox; }
        private void
        set_881_BingMapView_IsVisibleInfoBox(Object instance, Object Value) { ((global::QuataTix.Views.Controls.BingMapView)instance).IsVisibleInfoBox = (System.Boolean)Value; }
        private Object
        get_882_BingMapView_IsAerial(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).IsAerial; }
        private void
        set_882_BingMapView_IsAerial(Object instance, Object Value) { ((global::QuataTix.Views.Controls.BingMapView)instance).IsAerial = (System.Boolean)Value; }
        private Object
        get_883_BingMapView_ToggleVisibleInfoBoxCommand(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).ToggleVisibleInfoBoxCommand; }
        private Object
        get_884_BingMapView_IsInitialized(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).IsInitialized; }
        private Object
        get_885_BingMapView_ContentSize(Object instance) { return ((global::QuataTix.Views.Controls.BingMapView)instance).ContentSize; }
        private Object
        get_886_DirectionsRenderOptions_WalkingPolylineOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).WalkingPolylineOptions; }
        private void
        set_886_DirectionsRenderOptions_WalkingPolylineOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).WalkingPolylineOptions = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)Value; }
        private Object
        get_887_DirectionsRenderOptions_TransitPolylineOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).TransitPolylineOptions; }
        private void
        set_887_DirectionsRenderOptions_TransitPolylineOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).TransitPolylineOptions = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)Value; }
        private Object
        get_888_DirectionsRenderOptions_DrivingPolylineOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DrivingPolylineOptions; }
        private void
        set_888_DirectionsRenderOptions_DrivingPolylineOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DrivingPolylineOptions = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)Value; }
        private Object
        get_889_DirectionsRenderOptions_ActiveRoutePolylineOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).ActiveRoutePolylineOptions; }
        private void
        set_889_DirectionsRenderOptions_ActiveRoutePolylineOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).ActiveRoutePolylineOptions = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)Value; }
        private Object
        get_890_DirectionsRenderOptions_StepPushpinOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).StepPushpinOptions; }
        private void
        set_890_DirectionsRenderOptions_StepPushpinOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).StepPushpinOptions = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)Value; }
        private Object
        get_891_DirectionsRenderOptions_DisambiguationPushpinOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisambiguationPushpinOptions; }
        private void
        set_891_DirectionsRenderOptions_DisambiguationPushpinOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisambiguationPushpinOptions = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)Value; }
        private Object
        get_892_DirectionsRenderOptions_EndWaypointColorBrush(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).EndWaypointColorBrush; }
        private void
        set_892_DirectionsRenderOptions_EndWaypointColorBrush(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).EndWaypointColorBrush = (global::Windows.UI.Xaml.Media.Brush)Value; }
        private Object
        get_893_DirectionsRenderOptions_MiddleWaypointColorBrush(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).MiddleWaypointColorBrush; }
        private void
        set_893_DirectionsRenderOptions_MiddleWaypointColorBrush(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).MiddleWaypointColorBrush = (global::Windows.UI.Xaml.Media.Brush)Value; }
        private Object
        get_894_DirectionsRenderOptions_StartWaypointColorBrush(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).StartWaypointColorBrush; }
        private void
        set_894_DirectionsRenderOptions_StartWaypointColorBrush(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).StartWaypointColorBrush = (global::Windows.UI.Xaml.Media.Brush)Value; }
        private Object
        get_895_DirectionsRenderOptions_WaypointPushpinOptions(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).WaypointPushpinOptions; }
        private void
        set_895_DirectionsRenderOptions_WaypointPushpinOptions(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).WaypointPushpinOptions = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)Value; }
        private Object
        get_896_DirectionsRenderOptions_DisplayStepWarnings(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayStepWarnings; }
        private void
        set_896_DirectionsRenderOptions_DisplayStepWarnings(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayStepWarnings = (System.Boolean)Value; }
        private Object
        get_897_DirectionsRenderOptions_DisplayItineraryItemHints(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayItineraryItemHints; }
        private void
        set_897_DirectionsRenderOptions_DisplayItineraryItemHints(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayItineraryItemHints = (System.Boolean)Value; }
        private Object
        get_898_DirectionsRenderOptions_DisplayTransitIcons(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayTransitIcons; }
        private void
        set_898_DirectionsRenderOptions_DisplayTransitIcons(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayTransitIcons = (System.Boolean)Value; }
        private Object
        get_899_DirectionsRenderOptions_DisplayManeuverIcons(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayManeuverIcons; }
        private void
        set_899_DirectionsRenderOptions_DisplayManeuverIcons(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayManeuverIcons = (System.Boolean)Value; }
        private Object
        get_900_DirectionsRenderOptions_DisplayDisclaimer(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayDisclaimer; }
        private void
        set_900_DirectionsRenderOptions_DisplayDisclaimer(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).DisplayDisclaimer = (System.Boolean)Value; }
        private Object
        get_901_DirectionsRenderOptions_AutoUpdateMapView(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoUpdateMapView; }
        private void
        set_901_DirectionsRenderOptions_AutoUpdateMapView(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoUpdateMapView = (System.Boolean)Value; }
        private Object
        get_902_DirectionsRenderOptions_AutoDisplayDisambiguation(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoDisplayDisambiguation; }
        private void
        set_902_DirectionsRenderOptions_AutoDisplayDisambiguation(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoDisplayDisambiguation = (System.Boolean)Value; }
        private Object
        get_903_DirectionsRenderOptions_AutoSetActiveRoute(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoSetActiveRoute; }
        private void
        set_903_DirectionsRenderOptions_AutoSetActiveRoute(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).AutoSetActiveRoute = (System.Boolean)Value; }
        private Object
        get_904_DirectionsRenderOptions_UseDefaultPushpins(Object instance) { return ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).UseDefaultPushpins; }
        private void
        set_904_DirectionsRenderOptions_UseDefaultPushpins(Object instance, Object Value) { ((global::Bing.Maps.Directions.DirectionsRenderOptions)instance).UseDefaultPushpins = (System.Boolean)Value; }
        private Object
        get_905_TrafficIncidentPushpinOptions_WeatherPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).WeatherPushpinTemplate; }
        private void
        set_905_TrafficIncidentPushpinOptions_WeatherPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).WeatherPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_906_TrafficIncidentPushpinOptions_AlertPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).AlertPushpinTemplate; }
        private void
        set_906_TrafficIncidentPushpinOptions_AlertPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).AlertPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_907_TrafficIncidentPushpinOptions_ConstructionPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).ConstructionPushpinTemplate; }
        private void
        set_907_TrafficIncidentPushpinOptions_ConstructionPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).ConstructionPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_908_TrafficIncidentPushpinOptions_RoadHazardPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).RoadHazardPushpinTemplate; }
        private void
        set_908_TrafficIncidentPushpinOptions_RoadHazardPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).RoadHazardPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_909_TrafficIncidentPushpinOptions_PlannedEventPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).PlannedEventPushpinTemplate; }
        private void
        set_909_TrafficIncidentPushpinOptions_PlannedEventPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).PlannedEventPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_910_TrafficIncidentPushpinOptions_OtherNewsPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).OtherNewsPushpinTemplate; }
        private void
        set_910_TrafficIncidentPushpinOptions_OtherNewsPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).OtherNewsPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_911_TrafficIncidentPushpinOptions_MiscellaneousPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).MiscellaneousPushpinTemplate; }
        private void
        set_911_TrafficIncidentPushpinOptions_MiscellaneousPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).MiscellaneousPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_912_TrafficIncidentPushpinOptions_MassTransitPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).MassTransitPushpinTemplate; }
        private void
        set_912_TrafficIncidentPushpinOptions_MassTransitPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).MassTransitPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_913_TrafficIncidentPushpinOptions_DisabledVehiclePushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).DisabledVehiclePushpinTemplate; }
        private void
        set_913_TrafficIncidentPushpinOptions_DisabledVehiclePushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).DisabledVehiclePushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_914_TrafficIncidentPushpinOptions_CongestionPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).CongestionPushpinTemplate; }
        private void
        set_914_TrafficIncidentPushpinOptions_CongestionPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).CongestionPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_915_TrafficIncidentPushpinOptions_AccidentPushpinTemplate(Object instance) { return ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).AccidentPushpinTemplate; }
        private void
        set_915_TrafficIncidentPushpinOptions_AccidentPushpinTemplate(Object instance, Object Value) { ((global::Bing.Maps.Traffic.TrafficIncidentPushpinOptions)instance).AccidentPushpinTemplate = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value; }
        private Object
        get_916_Pushpin_AssociateObject(Object instance) { return ((global::Bing.Maps.Pushpin)instance).AssociateObject; }
        private Object
        get_917_Pushpin_Selected(Object instance) { return ((global::Bing.Maps.Pushpin)instance).Selected; }
        private void
        set_917_Pushpin_Selected(Object instance, Object Value) { ((global::Bing.Maps.Pushpin)instance).Selected = (System.Boolean)Value; }
        private Object
        get_918_Pushpin_Text(Object instance) { return ((global::Bing.Maps.Pushpin)instance).Text; }
        private void
        set_918_Pushpin_Text(Object instance, Object Value) { ((global::Bing.Maps.Pushpin)instance).Text = (System.String)Value; }
        private Object
        get_919_VenueFloorDataSource_Items(Object instance) { return (global::Windows.Foundation.Collections.IObservableVector<System.Object>)((global::Bing.Maps.VenueMaps.VenueFloorDataSource)instance).Items; }
        private Object
        get_920_VenueFloorDataSource_Name(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueFloorDataSource)instance).Name; }
        private void
        set_920_VenueFloorDataSource_Name(Object instance, Object Value) { ((global::Bing.Maps.VenueMaps.VenueFloorDataSource)instance).Name = (System.String)Value; }
        private Object
        get_921_VenueEntity_Highlighted(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).Highlighted; }
        private Object
        get_922_VenueEntity_LineWidth(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).LineWidth; }
        private void
        set_922_VenueEntity_LineWidth(Object instance, Object Value) { ((global::Bing.Maps.VenueMaps.VenueEntity)instance).LineWidth = (System.Double)Value; }
        private Object
        get_923_VenueEntity_HighlightColor(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).HighlightColor; }
        private void
        set_923_VenueEntity_HighlightColor(Object instance, Object Value) { ((global::Bing.Maps.VenueMaps.VenueEntity)instance).HighlightColor = (global::Windows.UI.Color)Value; }
        private Object
        get_924_VenueEntity_FillColor(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).FillColor; }
        private void
        set_924_VenueEntity_FillColor(Object instance, Object Value) { ((global::Bing.Maps.VenueMaps.VenueEntity)instance).FillColor = (global::Windows.UI.Color)Value; }
        private Object
        get_925_VenueEntity_LineColor(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).LineColor; }
        private void
        set_925_VenueEntity_LineColor(Object instance, Object Value) { ((global::Bing.Maps.VenueMaps.VenueEntity)instance).LineColor = (global::Windows.UI.Color)Value; }
        private Object
        get_926_VenueEntity_Type(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).Type; }
        private Object
        get_927_VenueEntity_PhoneNumber(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).PhoneNumber; }
        private Object
        get_928_VenueEntity_Name(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).Name; }
        private Object
        get_929_VenueEntity_Outline(Object instance) { return ((global::Bing.Maps.VenueMaps.VenueEntity)instance).Outline; }
        private Object
        get_930_Location_Longitude(Object instance) { return ((global::Bing.Maps.Location)instance).Longitude; }
    }
}
#pragma warning restore 1591
