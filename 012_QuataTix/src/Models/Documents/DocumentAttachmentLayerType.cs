namespace QuataTix.Models.Documents
{
    /// <summary>
    /// Specifies document attachment layer type.
    /// </summary>
    public enum DocumentAttachmentLayerType
    {
        /// <summary>
        /// Extension layer.
        /// </summary>
        ExtensionLayer,

        /// <summary>
        /// Annotation layer.
        /// </summary>
        AnnotationLayer,
    }
}
