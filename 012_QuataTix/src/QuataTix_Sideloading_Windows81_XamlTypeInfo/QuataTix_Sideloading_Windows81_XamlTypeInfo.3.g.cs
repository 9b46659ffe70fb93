#pragma warning disable 1591

namespace QuataTix.QuataTix_Sideloading_Windows81_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private void set_930_Location_Longitude(object instance, object Value)
        {
            global::Bing.Maps.Location typedInstance = (global::Bing.Maps.Location)instance;
            double typedValue = (double)Value;
            typedInstance.Longitude = typedValue;
        }
        private object get_931_Location_Latitude(object instance)
        {
            global::Bing.Maps.Location typedInstance = (global::Bing.Maps.Location)instance;
            return typedInstance.Latitude;
        }
        private void set_931_Location_Latitude(object instance, object Value)
        {
            global::Bing.Maps.Location typedInstance = (global::Bing.Maps.Location)instance;
            double typedValue = (double)Value;
            typedInstance.Latitude = typedValue;
        }
        private object get_932_VenueEntity_Id(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.Id;
        }
        private object get_933_VenueEntity_FloorName(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.FloorName;
        }
        private object get_934_VenueEntity_Floor(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.Floor;
        }
        private object get_935_VenueEntity_Location(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.Location;
        }
        private object get_936_VenueEntity_Description(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.Description;
        }
        private object get_937_VenueEntity_CategoryName(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.CategoryName;
        }
        private object get_938_VenueEntity_CategoryId(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.CategoryId;
        }
        private object get_939_VenueEntity_BusinessId(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.BusinessId;
        }
        private object get_940_VenueEntity_Address(object instance)
        {
            global::Bing.Maps.VenueMaps.VenueEntity typedInstance = (global::Bing.Maps.VenueMaps.VenueEntity)instance;
            return typedInstance.Address;
        }
        private object get_941_DirectionsPushpinRenderOptions_Visible(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            return typedInstance.Visible;
        }
        private void set_941_DirectionsPushpinRenderOptions_Visible(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            bool typedValue = (bool)Value;
            typedInstance.Visible = typedValue;
        }
        private object get_942_DirectionsPushpinRenderOptions_Offset(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            return typedInstance.Offset;
        }
        private void set_942_DirectionsPushpinRenderOptions_Offset(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            global::Bing.Maps.PushpinOffset typedValue = (global::Bing.Maps.PushpinOffset)Value;
            typedInstance.Offset = typedValue;
        }
        private object get_943_DirectionsPushpinRenderOptions_PushpinTemplate(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            return typedInstance.PushpinTemplate;
        }
        private void set_943_DirectionsPushpinRenderOptions_PushpinTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPushpinRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPushpinRenderOptions)instance;
            global::Windows.UI.Xaml.Controls.ControlTemplate typedValue = (global::Windows.UI.Xaml.Controls.ControlTemplate)Value;
            typedInstance.PushpinTemplate = typedValue;
        }
        private object get_944_DirectionsPolylineRenderOptions_Visible(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            return typedInstance.Visible;
        }
        private void set_944_DirectionsPolylineRenderOptions_Visible(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            bool typedValue = (bool)Value;
            typedInstance.Visible = typedValue;
        }
        private object get_945_DirectionsPolylineRenderOptions_LineWidth(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            return typedInstance.LineWidth;
        }
        private void set_945_DirectionsPolylineRenderOptions_LineWidth(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            double typedValue = (double)Value;
            typedInstance.LineWidth = typedValue;
        }
        private object get_946_DirectionsPolylineRenderOptions_LineColor(object instance)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            return typedInstance.LineColor;
        }
        private void set_946_DirectionsPolylineRenderOptions_LineColor(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsPolylineRenderOptions typedInstance = (global::Bing.Maps.Directions.DirectionsPolylineRenderOptions)instance;
            global::Windows.UI.Color typedValue = (global::Windows.UI.Color)Value;
            typedInstance.LineColor = typedValue;
        }
        private object get_947_ItineraryItemDataSource_Warnings(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return (global::Windows.Foundation.Collections.IObservableVector<object>)typedInstance.Warnings;
        }
        private object get_948_ItineraryItemDataSource_IconColor(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.IconColor;
        }
        private void set_948_ItineraryItemDataSource_IconColor(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            global::Windows.UI.Xaml.Media.Brush typedValue = (global::Windows.UI.Xaml.Media.Brush)Value;
            typedInstance.IconColor = typedValue;
        }
        private object get_949_ItineraryItemDataSource_AutomationName(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.AutomationName;
        }
        private void set_949_ItineraryItemDataSource_AutomationName(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.AutomationName = typedValue;
        }
        private object get_950_ItineraryItemDataSource_Hint(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.Hint;
        }
        private void set_950_ItineraryItemDataSource_Hint(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Hint = typedValue;
        }
        private object get_951_ItineraryItemDataSource_Icon(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.Icon;
        }
        private void set_951_ItineraryItemDataSource_Icon(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Icon = typedValue;
        }
        private object get_952_ItineraryItemDataSource_Index(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.Index;
        }
        private void set_952_ItineraryItemDataSource_Index(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            uint typedValue = (uint)Value;
            typedInstance.Index = typedValue;
        }
        private object get_953_ItineraryItemDataSource_RouteLegIndex(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.RouteLegIndex;
        }
        private void set_953_ItineraryItemDataSource_RouteLegIndex(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            uint typedValue = (uint)Value;
            typedInstance.RouteLegIndex = typedValue;
        }
        private object get_954_ItineraryItemDataSource_TransitStop(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitStop;
        }
        private void set_954_ItineraryItemDataSource_TransitStop(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitStop = typedValue;
        }
        private object get_955_ItineraryItemDataSource_TransitDepartureTime(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitDepartureTime;
        }
        private void set_955_ItineraryItemDataSource_TransitDepartureTime(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitDepartureTime = typedValue;
        }
        private object get_956_ItineraryItemDataSource_TransitArrivalTime(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitArrivalTime;
        }
        private void set_956_ItineraryItemDataSource_TransitArrivalTime(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitArrivalTime = typedValue;
        }
        private object get_957_ItineraryItemDataSource_TransitArrivalInstructionHeader(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitArrivalInstructionHeader;
        }
        private void set_957_ItineraryItemDataSource_TransitArrivalInstructionHeader(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitArrivalInstructionHeader = typedValue;
        }
        private object get_958_ItineraryItemDataSource_TransitArrivalInstruction(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitArrivalInstruction;
        }
        private void set_958_ItineraryItemDataSource_TransitArrivalInstruction(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitArrivalInstruction = typedValue;
        }
        private object get_959_ItineraryItemDataSource_TransitInstructionHeader(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.TransitInstructionHeader;
        }
        private void set_959_ItineraryItemDataSource_TransitInstructionHeader(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.TransitInstructionHeader = typedValue;
        }
        private object get_960_ItineraryItemDataSource_DisplayIndex(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.DisplayIndex;
        }
        private void set_960_ItineraryItemDataSource_DisplayIndex(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.DisplayIndex = typedValue;
        }
        private object get_961_ItineraryItemDataSource_Instruction(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.Instruction;
        }
        private void set_961_ItineraryItemDataSource_Instruction(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Instruction = typedValue;
        }
        private object get_962_ItineraryItemDataSource_Distance(object instance)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            return typedInstance.Distance;
        }
        private void set_962_ItineraryItemDataSource_Distance(object instance, object Value)
        {
            global::Bing.Maps.Directions.ItineraryItemDataSource typedInstance = (global::Bing.Maps.Directions.ItineraryItemDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Distance = typedValue;
        }
        private object get_963_RouteLegDataSource_Items(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataSource typedInstance = (global::Bing.Maps.Directions.RouteLegDataSource)instance;
            return (global::Windows.Foundation.Collections.IObservableVector<object>)typedInstance.Items;
        }
        private object get_964_RouteLegDataSource_AutomationName(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataSource typedInstance = (global::Bing.Maps.Directions.RouteLegDataSource)instance;
            return typedInstance.AutomationName;
        }
        private void set_964_RouteLegDataSource_AutomationName(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataSource typedInstance = (global::Bing.Maps.Directions.RouteLegDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.AutomationName = typedValue;
        }
        private object get_965_RouteLegDataSource_Header(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataSource typedInstance = (global::Bing.Maps.Directions.RouteLegDataSource)instance;
            return typedInstance.Header;
        }
        private void set_965_RouteLegDataSource_Header(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataSource typedInstance = (global::Bing.Maps.Directions.RouteLegDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Header = typedValue;
        }
        private object get_966_TransitRouteDataSource_AutomationName(object instance)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            return typedInstance.AutomationName;
        }
        private void set_966_TransitRouteDataSource_AutomationName(object instance, object Value)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.AutomationName = typedValue;
        }
        private object get_967_TransitRouteDataSource_Icon(object instance)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            return typedInstance.Icon;
        }
        private void set_967_TransitRouteDataSource_Icon(object instance, object Value)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Icon = typedValue;
        }
        private object get_968_TransitRouteDataSource_Summary(object instance)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            return typedInstance.Summary;
        }
        private void set_968_TransitRouteDataSource_Summary(object instance, object Value)
        {
            global::Bing.Maps.Directions.TransitRouteDataSource typedInstance = (global::Bing.Maps.Directions.TransitRouteDataSource)instance;
            string typedValue = (string)Value;
            typedInstance.Summary = typedValue;
        }
        private object get_969_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.RouteLegHeaderItemTemplate;
        }
        private void set_969_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.RouteLegHeaderItemTemplate = typedValue;
        }
        private object get_970_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.GroupRouteLegHeaderItemTemplate;
        }
        private void set_970_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.GroupRouteLegHeaderItemTemplate = typedValue;
        }
        private object get_971_RouteLegDataTemplateSelector_WalkItineraryItemTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.WalkItineraryItemTemplate;
        }
        private void set_971_RouteLegDataTemplateSelector_WalkItineraryItemTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.WalkItineraryItemTemplate = typedValue;
        }
        private object get_972_RouteLegDataTemplateSelector_TransitWaypointTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.TransitWaypointTemplate;
        }
        private void set_972_RouteLegDataTemplateSelector_TransitWaypointTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.TransitWaypointTemplate = typedValue;
        }
        private object get_973_RouteLegDataTemplateSelector_TransitItineraryItemTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.TransitItineraryItemTemplate;
        }
        private void set_973_RouteLegDataTemplateSelector_TransitItineraryItemTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.TransitItineraryItemTemplate = typedValue;
        }
        private object get_974_RouteLegDataTemplateSelector_ItineraryItemTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.ItineraryItemTemplate;
        }
        private void set_974_RouteLegDataTemplateSelector_ItineraryItemTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.ItineraryItemTemplate = typedValue;
        }
        private object get_975_RouteLegDataTemplateSelector_WaypointTemplate(object instance)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            return typedInstance.WaypointTemplate;
        }
        private void set_975_RouteLegDataTemplateSelector_WaypointTemplate(object instance, object Value)
        {
            global::Bing.Maps.Directions.RouteLegDataTemplateSelector typedInstance = (global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance;
            global::Windows.UI.Xaml.DataTemplate typedValue = (global::Windows.UI.Xaml.DataTemplate)Value;
            typedInstance.WaypointTemplate = typedValue;
        }
        private object get_976_DirectionsContainerSelector_UnSelectableStyle(object instance)
        {
            global::Bing.Maps.Directions.DirectionsContainerSelector typedInstance = (global::Bing.Maps.Directions.DirectionsContainerSelector)instance;
            return typedInstance.UnSelectableStyle;
        }
        private void set_976_DirectionsContainerSelector_UnSelectableStyle(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsContainerSelector typedInstance = (global::Bing.Maps.Directions.DirectionsContainerSelector)instance;
            global::Windows.UI.Xaml.Style typedValue = (global::Windows.UI.Xaml.Style)Value;
            typedInstance.UnSelectableStyle = typedValue;
        }
        private object get_977_DirectionsContainerSelector_SelectableStyle(object instance)
        {
            global::Bing.Maps.Directions.DirectionsContainerSelector typedInstance = (global::Bing.Maps.Directions.DirectionsContainerSelector)instance;
            return typedInstance.SelectableStyle;
        }
        private void set_977_DirectionsContainerSelector_SelectableStyle(object instance, object Value)
        {
            global::Bing.Maps.Directions.DirectionsContainerSelector typedInstance = (global::Bing.Maps.Directions.DirectionsContainerSelector)instance;
            global::Windows.UI.Xaml.Style typedValue = (global::Windows.UI.Xaml.Style)Value;
            typedInstance.SelectableStyle = typedValue;
        }
        private object get_978_Warning_Type(object instance)
        {
            global::Bing.Maps.Directions.Warning typedInstance = (global::Bing.Maps.Directions.Warning)instance;
            return typedInstance.Type;
        }
        private object get_979_Warning_Severity(object instance)
        {
            global::Bing.Maps.Directions.Warning typedInstance = (global::Bing.Maps.Directions.Warning)instance;
            return typedInstance.Severity;
        }
        private object get_980_Warning_Message(object instance)
        {
            global::Bing.Maps.Directions.Warning typedInstance = (global::Bing.Maps.Directions.Warning)instance;
            return typedInstance.Message;
        }
        private object get_981_DXInkLayer_Generation(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.Generation;
        }
        private object get_982_DXInkLayer_Size(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.Size;
        }
        private object get_983_DXInkLayer_Opacity(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.Opacity;
        }
        private object get_984_DXInkLayer_IsDrawSuspending(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.IsDrawSuspending;
        }
        private object get_985_DXInkLayer_CanErase(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.CanErase;
        }
        private object get_986_DXInkLayer_CanRedo(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.CanRedo;
        }
        private object get_987_DXInkLayer_CanUndo(object instance)
        {
            global::DravoNiaDX.DXInkLayer typedInstance = (global::DravoNiaDX.DXInkLayer)instance;
            return typedInstance.CanUndo;
        }
    }
}
