/*
 * Pairs the files and folders of one material box listing. It keeps the list references it is
 * given, so later changes to those lists show through Files and Folders.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Materials
{
    public sealed class MaterialBoxContents
    {
        private readonly List<IMaterialBoxFile> _files;
        private readonly List<MaterialBoxFolder> _folders;

        public MaterialBoxContents(List<IMaterialBoxFile> files, List<MaterialBoxFolder> folders)
        {
            _files = files;
            _folders = folders;
        }

        public List<IMaterialBoxFile> Files => _files;

        public List<MaterialBoxFolder> Folders => _folders;
    }
}
