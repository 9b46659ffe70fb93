namespace QuataTix.Services.Remote
{
    /// <summary>
    /// The "code" of the "error" object in the server's reply to a course deletion.
    /// </summary>
    enum ErrorCode
    {
        CanNotDeleteCourseBecauseUsedByOtherTeachers = 0,

        CanNotDeleteCourseBecauseExistSubmission = 1,

        CanNotDeleteCourseBecauseExistNotes = 2,

        // The course is no longer linked to the user: it is already deleted.
        NotCourseBelongsTo = 3,
    }
}
