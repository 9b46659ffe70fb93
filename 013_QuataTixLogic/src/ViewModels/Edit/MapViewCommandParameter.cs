/*
 * Passes a map view to a command, with an IsSucceeded flag that the handler can set and the caller
 * can read back after the command runs.
 */
using QuataTix.Logic.Views;

namespace QuataTix.Logic.ViewModels.Edit
{
    public class MapViewCommandParameter
    {
        public MapViewCommandParameter(IMapView mapView)
        {
            this.MapView = mapView;
        }

        public bool IsSucceeded
        {
            get;
            set;
        }

        public IMapView MapView
        {
            get;
            private set;
        }
    }
}
