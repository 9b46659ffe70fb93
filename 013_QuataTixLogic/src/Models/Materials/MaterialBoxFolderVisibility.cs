namespace QuataTix.Logic.Models.Materials {
  /// <summary>
  /// The tag indicates the visibility of a material-box folder.
  /// </summary>
  public enum MaterialBoxFolderVisibility {
    /// <summary>
    /// The tag indicates that the folder is a private(personal) one.
    /// </summary>
    Private = 0,

    /// <summary>
    /// The tag indcates that the forder is a share(course) one.
    /// </summary>
    SharedInCourse = 1,

    /// <summary>
    /// The tag indcates that the forder is a share(school) one.
    /// </summary>
    SharedInSchool = 2
  }
}
