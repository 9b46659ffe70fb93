/*
 * Holds a material-box root: a common group id and a list of folder entries. The list reference is
 * kept as passed, so changes made through ClassGroups are visible to every holder of this object.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteMaterialBoxRoot
    {
        private readonly long _commonGroupId;
        private readonly List<RemoteMaterialBoxFolder> _classGroups;

        public RemoteMaterialBoxRoot(long commonGroupId, List<RemoteMaterialBoxFolder> classGroups)
        {
            _commonGroupId = commonGroupId;
            _classGroups = classGroups;
        }

        public long CommonGroupId => _commonGroupId;
        public List<RemoteMaterialBoxFolder> ClassGroups => _classGroups;
    }
}
