/*
 * Describes a user group by id and name, plus a derived form that adds a code string.
 */
namespace QuataTix.Models.Remote
{
    public class RemoteUserGroup
    {
        private readonly long _groupId;
        private readonly string _groupName;

        public RemoteUserGroup(long groupId, string groupName)
        {
            _groupId = groupId;
            _groupName = groupName;
        }

        public long GroupId => _groupId;
        public string GroupName => _groupName;
    }

    public sealed class RemoteUserGroupEx : RemoteUserGroup
    {
        private readonly string _code;

        /// <summary>
        /// Copies the id and name from an existing group by chaining to the three-argument
        /// constructor. A null userGroup throws NullReferenceException before any field is set.
        /// </summary>
        public RemoteUserGroupEx(RemoteUserGroup userGroup, string code)
            : this(userGroup.GroupId, userGroup.GroupName, code)
        {
        }

        public RemoteUserGroupEx(long id, string name, string code)
            : base(id, name)
        {
            _code = code;
        }

        public string Code => _code;
    }
}
