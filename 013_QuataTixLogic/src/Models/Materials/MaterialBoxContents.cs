/*
 * A listing of files and folders that holds the two lists exactly as passed in. Neither list is
 * copied, so changes the caller makes later show through.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Materials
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
