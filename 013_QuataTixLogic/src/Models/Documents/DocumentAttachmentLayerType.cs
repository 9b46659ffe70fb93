namespace QuataTix.Logic.Models.Documents
{
  /// <summary>
  /// Represents masterdata of the attachment layer type.
  /// </summary>
  public enum DocumentAttachmentLayerType
  {
    /// <summary>
    /// The numeric values are explicit and must stay stable as master data.
    /// </summary>
    ExtensionLayer = 0,
    AnnotationLayer = 1
  }
}
