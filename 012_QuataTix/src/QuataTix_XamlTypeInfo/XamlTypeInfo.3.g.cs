#pragma warning disable 108

namespace QuataTix.QuataTix_XamlTypeInfo
{
    partial class XamlTypeInfoProvider
    {
        // Property Setter Block for Type Bing.Maps.Directions.ItineraryItemDataSource
        private void set_848_ItineraryItemDataSource_Index(object instance, object Value) { 
           ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).Index = (  uint  ) Value;
        }
        private object get_849_ItineraryItemDataSource_RouteLegIndex(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).RouteLegIndex;
        }
        private void set_849_ItineraryItemDataSource_RouteLegIndex(object instance, object Value) { 
           ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).RouteLegIndex = (  uint  ) Value;
        }
        private object get_850_ItineraryItemDataSource_TransitStop(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitStop;
        }
        private void set_850_ItineraryItemDataSource_TransitStop(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitStop = (string) Value;
        }
        private object get_851_ItineraryItemDataSource_TransitDepartureTime(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitDepartureTime;
        }
        private void set_851_ItineraryItemDataSource_TransitDepartureTime(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitDepartureTime = (string) Value;
        }
        private object get_852_ItineraryItemDataSource_TransitArrivalTime(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalTime;
        }
        private void set_852_ItineraryItemDataSource_TransitArrivalTime(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalTime = (string) Value;
        }
        private object get_853_ItineraryItemDataSource_TransitArrivalInstructionHeader(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalInstructionHeader;
        }
        private void set_853_ItineraryItemDataSource_TransitArrivalInstructionHeader(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalInstructionHeader = (string) Value;
        }
        private object get_854_ItineraryItemDataSource_TransitArrivalInstruction(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalInstruction;
        }
        private void set_854_ItineraryItemDataSource_TransitArrivalInstruction(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitArrivalInstruction = (string) Value;
        }
        private object get_855_ItineraryItemDataSource_TransitInstructionHeader(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitInstructionHeader;
        }
        private void set_855_ItineraryItemDataSource_TransitInstructionHeader(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).TransitInstructionHeader = (string) Value;
        }
        private object get_856_ItineraryItemDataSource_DisplayIndex(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).DisplayIndex;
        }
        private void set_856_ItineraryItemDataSource_DisplayIndex(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).DisplayIndex = (string) Value;
        }
        private object get_857_ItineraryItemDataSource_Instruction(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).Instruction;
        }
        private void set_857_ItineraryItemDataSource_Instruction(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).Instruction = (string) Value;
        }
        private object get_858_ItineraryItemDataSource_Distance(object instance) { 
           return ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).Distance;
        }
        private void set_858_ItineraryItemDataSource_Distance(object instance, object Value) { 
            ((global::Bing.Maps.Directions.ItineraryItemDataSource)instance).Distance = (string) Value;
        }
        // Property Setter Block for Type Bing.Maps.Directions.RouteLegDataSource
        private object get_859_RouteLegDataSource_Items(object instance) {
            return ((global::Bing.Maps.Directions.RouteLegDataSource)instance).Items;
        }
        private object get_860_RouteLegDataSource_AutomationName(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataSource)instance).AutomationName;
        }
        private void set_860_RouteLegDataSource_AutomationName(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataSource)instance).AutomationName = (string) Value;
        }
        private object get_861_RouteLegDataSource_Header(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataSource)instance).Header;
        }
        private void set_861_RouteLegDataSource_Header(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataSource)instance).Header = (string) Value;
        }
        // Property Setter Block for Type Bing.Maps.Directions.TransitRouteDataSource
        private object get_862_TransitRouteDataSource_AutomationName(object instance) { 
           return ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).AutomationName;
        }
        private void set_862_TransitRouteDataSource_AutomationName(object instance, object Value) { 
            ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).AutomationName = (string) Value;
        }
        private object get_863_TransitRouteDataSource_Icon(object instance) { 
           return ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).Icon;
        }
        private void set_863_TransitRouteDataSource_Icon(object instance, object Value) { 
            ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).Icon = (string) Value;
        }
        private object get_864_TransitRouteDataSource_Summary(object instance) { 
           return ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).Summary;
        }
        private void set_864_TransitRouteDataSource_Summary(object instance, object Value) { 
            ((global::Bing.Maps.Directions.TransitRouteDataSource)instance).Summary = (string) Value;
        }
        // Property Setter Block for Type Bing.Maps.Directions.RouteLegDataTemplateSelector
        private object get_865_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).RouteLegHeaderItemTemplate;
        }
        private void set_865_RouteLegDataTemplateSelector_RouteLegHeaderItemTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).RouteLegHeaderItemTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_866_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).GroupRouteLegHeaderItemTemplate;
        }
        private void set_866_RouteLegDataTemplateSelector_GroupRouteLegHeaderItemTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).GroupRouteLegHeaderItemTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_867_RouteLegDataTemplateSelector_WalkItineraryItemTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).WalkItineraryItemTemplate;
        }
        private void set_867_RouteLegDataTemplateSelector_WalkItineraryItemTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).WalkItineraryItemTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_868_RouteLegDataTemplateSelector_TransitWaypointTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).TransitWaypointTemplate;
        }
        private void set_868_RouteLegDataTemplateSelector_TransitWaypointTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).TransitWaypointTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_869_RouteLegDataTemplateSelector_TransitItineraryItemTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).TransitItineraryItemTemplate;
        }
        private void set_869_RouteLegDataTemplateSelector_TransitItineraryItemTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).TransitItineraryItemTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_870_RouteLegDataTemplateSelector_ItineraryItemTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).ItineraryItemTemplate;
        }
        private void set_870_RouteLegDataTemplateSelector_ItineraryItemTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).ItineraryItemTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        private object get_871_RouteLegDataTemplateSelector_WaypointTemplate(object instance) { 
           return ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).WaypointTemplate;
        }
        private void set_871_RouteLegDataTemplateSelector_WaypointTemplate(object instance, object Value) { 
            ((global::Bing.Maps.Directions.RouteLegDataTemplateSelector)instance).WaypointTemplate = (global::Windows.UI.Xaml.DataTemplate) Value;
        }
        // Property Setter Block for Type Bing.Maps.Directions.DirectionsContainerSelector
        private object get_872_DirectionsContainerSelector_UnSelectableStyle(object instance) { 
           return ((global::Bing.Maps.Directions.DirectionsContainerSelector)instance).UnSelectableStyle;
        }
        private void set_872_DirectionsContainerSelector_UnSelectableStyle(object instance, object Value) { 
            ((global::Bing.Maps.Directions.DirectionsContainerSelector)instance).UnSelectableStyle = (global::Windows.UI.Xaml.Style) Value;
        }
        private object get_873_DirectionsContainerSelector_SelectableStyle(object instance) { 
           return ((global::Bing.Maps.Directions.DirectionsContainerSelector)instance).SelectableStyle;
        }
        private void set_873_DirectionsContainerSelector_SelectableStyle(object instance, object Value) { 
            ((global::Bing.Maps.Directions.DirectionsContainerSelector)instance).SelectableStyle = (global::Windows.UI.Xaml.Style) Value;
        }
        // Property Setter Block for Type Bing.Maps.Directions.Warning
        private object get_874_Warning_Type(object instance) {
            return ((global::Bing.Maps.Directions.Warning)instance).Type;
        }
        private object get_875_Warning_Severity(object instance) {
            return ((global::Bing.Maps.Directions.Warning)instance).Severity;
        }
        private object get_876_Warning_Message(object instance) {
            return ((global::Bing.Maps.Directions.Warning)instance).Message;
        }
        // Property Setter Block for Type DravoNiaDX.DXInkLayer
        private object get_877_DXInkLayer_Generation(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).Generation;
        }
        private object get_878_DXInkLayer_Size(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).Size;
        }
        private object get_879_DXInkLayer_Opacity(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).Opacity;
        }
        private object get_880_DXInkLayer_IsDrawSuspending(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).IsDrawSuspending;
        }
        private object get_881_DXInkLayer_CanErase(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).CanErase;
        }
        private object get_882_DXInkLayer_CanRedo(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).CanRedo;
        }
        private object get_883_DXInkLayer_CanUndo(object instance) { 
           return ((global::DravoNiaDX.DXInkLayer)instance).CanUndo;
        }
    }
}
