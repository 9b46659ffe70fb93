namespace QuataTix.Logic.Models.Materials
{
  /// <summary>
  /// Private, school and course kinds each have separate folder and subfolder values. Values are
  /// not grouped by range, so compare against members, not numeric ranges.
  /// </summary>
  public enum MaterialBoxFolderType
  {
    /// <summary>
    /// フォルダのタイプ
    /// 個人フォルダ
    /// </summary>
    PrivateFolder = 0,

    /// <summary>
    /// サブフォルダのタイプ
    /// 個人フォルダ
    /// </summary>
    PrivateSubFolder = 1,

    /// <summary>
    /// フォルダのタイプ
    /// 学校フォルダ
    /// </summary>
    SharedInSchoolFolder = 2,

    /// <summary>
    /// フォルダのタイプ
    /// 先生フォルダ
    /// </summary>
    SharedInTeachersFolder = 3,

    /// <summary>
    /// サブフォルダのタイプ
    /// 学校フォルダ
    /// </summary>
    SharedInSchoolSubFolder = 4,

    /// <summary>
    /// フォルダのタイプ
    /// 講座フォルダ
    /// </summary>
    SharedInCourseFolder = 5,

    /// <summary>
    /// サブフォルダのタイプ
    /// クラスフォルダ
    /// </summary>
    SharedInClassFolder = 6,

    /// <summary>
    /// サブフォルダのタイプ
    /// 講座フォルダ
    /// </summary>
    SharedInCourseSubFolder = 7
  }
}
