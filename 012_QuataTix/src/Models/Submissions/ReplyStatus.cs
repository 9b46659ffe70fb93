namespace QuataTix.Models.Submissions
{
    /// <summary>
    /// Instances of this class will be used to store status information of a teacher's reply to a student's submission.
    /// </summary>
    public sealed class ReplyStatus
    {
        /// <summary>
        /// Holds a teacher's reply flags for one submission; each flag is settable after
        /// construction.
        /// </summary>
        public ReplyStatus(bool done, bool annotationLayerUpdated, bool extensionLayerUpdated)
        {
            Done = done;
            AnnotationLayerUpdated = annotationLayerUpdated;
            ExtensionLayerUpdated = extensionLayerUpdated;
        }

        public bool Done { get; set; }
        public bool AnnotationLayerUpdated { get; set; }
        public bool ExtensionLayerUpdated { get; set; }
    }
}
