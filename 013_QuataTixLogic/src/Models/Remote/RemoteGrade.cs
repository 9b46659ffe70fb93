/*
 * A grade value paired with a mutable list of user groups. The list starts empty and is exposed
 * directly, so callers fill it by adding to UserGroups.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteGrade
    {
        private readonly string _value;

        private readonly List<RemoteUserGroup> _userGroups;


        public RemoteGrade(string value)
        {
            _value = value;
            _userGroups = new List<RemoteUserGroup>();
        }

        public string Value => _value;

        public List<RemoteUserGroup> UserGroups => _userGroups;
    }
}
