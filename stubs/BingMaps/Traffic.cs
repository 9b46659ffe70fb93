// Stands in for Bing.Maps.Traffic of the Bing Maps control (not served), the types the app's XAML type info names: plain declarations, they show no traffic.
using Windows.UI.Xaml;

namespace Bing.Maps.Traffic
{
    public sealed class TrafficManager { }

    public sealed class TrafficIncidentPushpinOptions : DependencyObject { }
}
