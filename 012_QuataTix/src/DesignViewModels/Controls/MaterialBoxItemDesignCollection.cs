/*
 * Serves as a fixed IMaterialBoxItemCollection by being a List itself. The constructor fills it
 * once with two folder items and, unless folderOnly is true, a document and an asset. ProcessState
 * and ViewMode are fresh per instance, the command properties return null, the flags return false
 * and Name returns a constant.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Windows.UI;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;
using Prism.Windows.Navigation;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class MaterialBoxItemDesignCollection : 
        List<IMaterialBoxItemViewModel>, IMaterialBoxItemCollection
    {
        /// <summary>
        /// Chains to folderOnly false, so the default collection holds four items: two folders, one
        /// document and one asset.
        /// </summary>
        public MaterialBoxItemDesignCollection()
            : this(false)
        {
        }

        public ProcessState ProcessState { get; } = new ProcessState();
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        
        public MaterialBoxItemDesignCollection(bool folderOnly)
        {
            this.Add(new MaterialBoxFolderViewModel(MaterialBoxFolder.CreateSharedInSchoolFolder("フォルダー１", 1), Role.Student));
            this.Add(new MaterialBoxFolderViewModel(MaterialBoxFolder.CreateSharedInClassFolder("フォルダー２", 2), Role.Student));

            // With folderOnly true the list stops at the two folders.
            if (!folderOnly)
            {
                // Both timestamps come from DateTimeOffset.Now, so they differ per construction;
                // the leading nulls are passed through as given.
                this.Add(new MaterialBoxDocumentViewModel(null, null, null,
                    new MaterialBoxDocument("ドキュメント１", DateTimeOffset.Now, null, 0)));
                this.Add(new MaterialBoxAssetViewModel(null, null, null, null,
                    new MaterialBoxAsset("アセット１", DateTimeOffset.Now, 1, null,0)));
            }
        }
        public ICommand ItemClickCommand
        {
            get { return null; }
        }

        public ICommand ItemDeleteCommand
        {
            get { return null; }
        }

        public bool IsVisibleEmptyMessage
        {
            get { return false; }
        }

        public string Name
        {
            get { return "フォルダー"; }
        }

        public bool IsHomeFolder
        {
            get { return false; }
        }
    }
}
