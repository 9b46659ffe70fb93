/*
 * Extends RemoteUserGroup with a code string. The copy constructor takes the id and name from an
 * existing group and chains to the field-based constructor.
 */
using System.Diagnostics.CodeAnalysis;
namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteUserGroupEx : RemoteUserGroup
    {
        private readonly string _code;

        public RemoteUserGroupEx(RemoteUserGroup userGroup, string code)
            : this(userGroup.GroupId, userGroup.GroupName, code)
        {
        }

        public RemoteUserGroupEx(long id, string name, string code)
            : base(id, name)
        {
            _code = code;
        }

        public string Code
        {
            get { return _code; }
        }
    }
}
