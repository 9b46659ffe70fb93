namespace QuataTix.Models.Materials
{
    /// <summary>
    /// Specifies visibilities.
    /// </summary>
    public enum MaterialBoxFolderVisibility
    {
        /// <summary>
        /// Private for own.
        /// </summary>
        Private,
        /// <summary>
        /// Only in course.
        /// </summary>
        SharedInCourse,
        /// <summary>
        /// In all school.
        /// </summary>
        SharedInSchool,
    }

    /// <summary>
    /// Specifies remote material box folder types.
    /// </summary>
    public enum MaterialBoxFolderType
    {
        /// <summary>
        /// Private directory.
        /// </summary>
        PrivateFolder,
        /// <summary>
        /// Private subdirectory.
        /// </summary>
        PrivateSubFolder,
        /// <summary>
        /// Visible in school.
        /// </summary>
        SharedInSchoolFolder,
        /// <summary>
        /// Visible in teachers group.
        /// </summary>
        SharedInTeachersFolder,
        /// <summary>
        /// Visible in school subdirectory.
        /// </summary>
        SharedInSchoolSubFolder,
        /// <summary>
        /// Visible in course.
        /// </summary>
        SharedInCourseFolder,
        /// <summary>
        /// Visible in class.
        /// </summary>
        SharedInClassFolder,
        /// <summary>
        /// Visible in course subdirectory.
        /// </summary>
        SharedInCourseSubFolder,
    }
}
