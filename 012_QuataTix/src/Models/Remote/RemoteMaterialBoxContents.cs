/*
 * Pairs the files and the folders of a material box. Both lists are stored as passed, without
 * copying or null checks, and are returned through get-only properties.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteMaterialBoxContents
    {
        #region Constructors

        public RemoteMaterialBoxContents(List<RemoteMaterialBoxFile> files, List<RemoteMaterialBoxFolder> folders)
        {
            _files = files;
            _folders = folders;
        }

        #endregion

        #region Public properties

        public List<RemoteMaterialBoxFile> Files
        {
            get { return _files; }
        }

        public List<RemoteMaterialBoxFolder> Folders
        {
            get { return _folders; }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// readonly fixes only the references, so whoever built the lists can still change what
        /// they contain.
        /// </summary>
        private readonly List<RemoteMaterialBoxFile> _files;
        private readonly List<RemoteMaterialBoxFolder> _folders;

        #endregion
    }
}
