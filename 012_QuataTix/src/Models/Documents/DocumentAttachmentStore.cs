namespace QuataTix.Models.Documents
{
    /// <summary>
    /// Specifies Renpak document attachment layers management to be storeed.
    /// </summary>
    public enum DocumentAttachmentStore
    {
        /// <summary>
        /// None, use <see cref="Latest"/> for generating without current attachment store.
        /// </summary>
        Nothing,

        /// <summary>
        /// Store only the latest attachment layer file.
        /// </summary>
        Latest,

        /// <summary>
        /// Store all attachment layer files as statically managed version.
        /// </summary>
        Static,

        /// <summary>
        /// Store all attachment layer files as snapshot version with the file timestamps.
        /// </summary>
        Snapshot,
    }
}
