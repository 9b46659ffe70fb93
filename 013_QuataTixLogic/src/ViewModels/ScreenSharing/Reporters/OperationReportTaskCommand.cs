/*
 * Internal int-backed enum with two values, Send (0) and Delay (1).
 */
namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    enum OperationReportTaskCommand : int
    {
        Send,
        Delay,
    }
}
