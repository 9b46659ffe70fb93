/*
 * Holds the home folder and the list of class folders. Both are stored unchecked, and the list is
 * shared by reference with the caller.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Materials
{
    public sealed class MaterialBoxRoot
    {
        public MaterialBoxRoot(MaterialBoxFolder homeFolder, List<MaterialBoxFolder> classFolders)
        {
            HomeFolder = homeFolder;
            ClassFolders = classFolders;
        }

        /// <summary>
        /// ホームのルートアイテムを取得します。
        /// </summary>
        public MaterialBoxFolder HomeFolder { get; }

        /// <summary>
        /// クラスフォルダ以下のルートアイテムを取得します。
        /// </summary>
        public List<MaterialBoxFolder> ClassFolders { get; }
    }
}
