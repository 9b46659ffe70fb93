/*
 * A grade label holding a list of user groups. The list starts empty and is exposed directly, so
 * callers fill it through UserGroups.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteGrade
    {
        #region Constructors

        public RemoteGrade(string value)
        {
            _value = value;
            _userGroups = new List<RemoteUserGroup>();
        }

        #endregion

        #region Public properties

        public string Value
        {
            get { return _value; }
        }

        public List<RemoteUserGroup> UserGroups
        {
            get { return _userGroups; }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// readonly fixes only the list reference and not its contents, so the list can still grow
        /// after construction.
        /// </summary>
        private readonly string _value;
        private readonly List<RemoteUserGroup> _userGroups;

        #endregion
    }
}
