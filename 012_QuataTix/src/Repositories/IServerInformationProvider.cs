namespace QuataTix.Repositories
{
    /// <summary>
    /// Provides the server to talk to and keeps the user signed in to it.
    /// </summary>
    public interface IServerInformationProvider : IServerInformationRepository, ISignedInUserRepository
    {
    }
}
