/*
 * Lists the three states a view source can report: idle, standby and active, numbered 0, 1 and 2.
 */
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public enum DXViewSourceState
    {
        Idle = 0,
        Standby = 1,
        Active = 2,
    }
}
