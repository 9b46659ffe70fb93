/*
 * Immutable pair of an id and a RemoteUserStatus; because it is a struct, its default value has id
 * 0.
 */
using System.Diagnostics.CodeAnalysis;
namespace QuataTix.Logic.Models.Remote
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
