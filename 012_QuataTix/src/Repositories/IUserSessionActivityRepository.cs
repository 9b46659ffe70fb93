namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents the persisted activity of a user session.
    /// </summary>
    public interface IUserSessionActivityRepository : IScreenSharingActivityRepository, ISubmissionActivityRepository, ILocalDataPathRootProvider
    {
    }
}
