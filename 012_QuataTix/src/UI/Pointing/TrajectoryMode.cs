/*
 * Kinds of pointer trajectory display; Unknown is the zero default.
 */
namespace QuataTix.UI.Pointing
{
    public enum TrajectoryMode
    {
        Unknown,

        LaserPointer,
        Spotlight,
        Stroke,
    }
}
