// Stands in for Bing.Maps.Directions of the Bing Maps control (not served), the types and members the app's XAML type info names: plain declarations, they find and show no route.
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Bing.Maps.Directions
{
    public enum WarningType
    {
        None, Accident, AdminDivisionChange, BlockedRoad, CheckTimetable, Congestion, CountryChange, DisabledVehicle, GateAccess,
        GetOffTransit, GetOnTransit, IllegalUTurn, MassTransit, Miscellaneous, NoIncident, Other, OtherNews, OtherTrafficIncidents,
        PlannedEvents, PrivateRoad, RestrictedTurn, RoadClosures, RoadHazard, ScheduledConstruction, SeasonalClosures, Tollbooth,
        TollRoad, TollZoneEnter, TollZoneExit, TrafficFlow, TransitLineChange, UnpavedRoad, Weather,
    }

    public enum WarningSeverity { None, LowImpact, Minor, Moderate, Serious }

    public sealed class DirectionsManager { }

    public sealed class DirectionsUIEventManager : DependencyObject { }

    public sealed class DirectionsRenderOptions : DependencyObject { }

    public sealed class DirectionsPolylineRenderOptions : DependencyObject { }

    public sealed class DirectionsPushpinRenderOptions : DependencyObject { }

    /// <summary>
    /// Nothing sets these getter-only properties, so every Warning here keeps None, None and a null
    /// Message, while the real class describes a warning on a route.
    /// </summary>
    public sealed class Warning
    {
        public WarningType Type { get; }

        public WarningSeverity Severity { get; }

        public string Message { get; }
    }

    public sealed class ItineraryItemDataSource
    {
        public uint Index { get; set; }
        public uint RouteLegIndex { get; set; }
        public string TransitStop { get; set; }
        public string TransitDepartureTime { get; set; }
        public string TransitArrivalTime { get; set; }
        public string TransitArrivalInstructionHeader { get; set; }
        public string TransitArrivalInstruction { get; set; }
        public string TransitInstructionHeader { get; set; }
        public string DisplayIndex { get; set; }
        public string Instruction { get; set; }
        public string Distance { get; set; }
    }

    public sealed class RouteLegDataSource
    {
        public IObservableVector<object> Items { get; }
        public string AutomationName { get; set; }
        public string Header { get; set; }
    }

    public sealed class TransitRouteDataSource
    {
        public string AutomationName { get; set; }
        public string Icon { get; set; }
        public string Summary { get; set; }
    }

    public sealed class RouteLegDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RouteLegHeaderItemTemplate { get; set; }
        public DataTemplate GroupRouteLegHeaderItemTemplate { get; set; }
        public DataTemplate WalkItineraryItemTemplate { get; set; }
        public DataTemplate TransitWaypointTemplate { get; set; }
        public DataTemplate TransitItineraryItemTemplate { get; set; }
        public DataTemplate ItineraryItemTemplate { get; set; }
        public DataTemplate WaypointTemplate { get; set; }
    }

    public sealed class DirectionsContainerSelector : StyleSelector
    {
        public Style UnSelectableStyle { get; set; }
        public Style SelectableStyle { get; set; }
    }
}
