/*
 * A value-type pair of an id and its RemoteUserStatus, fixed at construction.
 */
namespace QuataTix.Models.Remote
{
    public struct RemoteUserStatusInfo
    {
        public RemoteUserStatusInfo(long id, RemoteUserStatus status)
        {
            this.Id = id;
            this.Status = status;
        }

        public long Id { get; }
        public RemoteUserStatus Status { get; }
    }
}
