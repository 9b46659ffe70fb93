/*
 * Stroke limits: 500 points of 12 bytes each take 6000 bytes.
 */
namespace QuataTix.Logic.ViewModels.ScreenSharing.Trajectory
{
    public static class TrajectoryPointerSpecifications
    {
        public const int MaxStrokePoint = 500;
        public const int PointStructSize = 12;
    }
}
