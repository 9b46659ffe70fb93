/*
 * Three activity levels of a view source; Idle is the zero default.
 */
namespace QuataTix.UI.DX
{
    public enum DXViewSourceState
    {
        Idle,
        Standby,
        Active
    }
}
