namespace QuataTix.Logic.Models.Documents
{
  /// <summary>
  /// Represents a feature of a document page tag. 
  /// </summary>
  public interface IDocumentPageTag
  {
    /// <summary>
    /// Gets the ID of the document file.
    /// </summary>
    long Id { get; }
    
    /// <summary>
    /// Gets the page number of the document.
    /// </summary>
    int Page { get; }

    /// <summary>
    /// Gets the document author's id.
    /// </summary>
    long Author { get; }
  }
}
