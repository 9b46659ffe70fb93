namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// Reports both the comparison of several documents and the preview of one of them.
    /// </summary>
    public interface IDocumentsOperationReporter : IComparisonOperationReporter, IFullscreenDocumentOperationReporter
    {
    }
}
