/*
 * Top level of the materials box: one home folder and the class folders beside it, with the list
 * held as passed in.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Materials
{
    public sealed class MaterialBoxRoot
    {
        public MaterialBoxRoot(MaterialBoxFolder homeFolder, List<MaterialBoxFolder> classFolders)
        {
            HomeFolder = homeFolder;
            ClassFolders = classFolders;
        }

        public MaterialBoxFolder HomeFolder { get; }
        
        public List<MaterialBoxFolder> ClassFolders { get; }
    }
}
