/*
 * Drives a two-slot folder browser for a material box. A stack of folders records the navigation
 * path, and two item collections take turns as front and back, so each newly opened folder is
 * built into the hidden slot before it is shown. NavigateTo, GoToBack and NavigateToLast each
 * build a MaterialBoxItemCollection through CreateContents and place it in a slot chosen from the
 * stack depth. They then raise property changes, and the StackDepth notification swaps which slot
 * is front. One of the load methods must run first to set the session, ignore list and root and to
 * seed the stack; Release frees both slots but keeps the stack and root, so RestoreFolderAsync can
 * rebuild the current folder.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.DataExchange {
    public sealed class MaterialBoxViewModel : BindableBase, IMaterialBoxViewModel {
        readonly ICardClipViewModelFactory _clipViewModelFactory;
        readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        /// <summary>
        /// Index 0 is exposed as Content1 and index 1 as Content2. Which slot is front is worked
        /// out from StackDepth each time and never stored. Either slot is null until it is first
        /// filled, and again after Release.
        /// </summary>
        readonly MaterialBoxItemCollection[] _doubleBufferedContents;
        /// <summary>
        /// Passed unchanged to every collection built in CreateContents.
        /// </summary>
        readonly bool _folderOnly;
        /// <summary>
        /// The navigation path, with the current folder on top. The bottom entry is the home or
        /// private folder that the load methods push after clearing, and CanGoToBack stops it from
        /// being popped.
        /// </summary>
        readonly Stack<MaterialBoxFolder> _navigationStack;
        readonly INetworkStatusMonitor _networkStatusMonitor;
        readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
        readonly IResourceLoader _resourceLoader;
        readonly ISafeCommandFactory _safeCommandFactory;
        readonly Func<IMaterialBoxUnsupportedItemViewModel, Task> _unsupportedItemPreviewFunc;
        readonly IWindowInformationService _windowInformationService;
        /// <summary>
        /// Handed to each new collection at creation, so reassigning this field changes only
        /// collections built afterwards.
        /// </summary>
        IReadOnlyCollection<long> _ignoreDocumentGroupIds;
        /// <summary>
        /// Null before the first load and in private-folder mode, which makes CreateContents treat
        /// every folder as non-home.
        /// </summary>
        MaterialBoxRoot _materialBoxRoot;
        /// <summary>
        /// Set by each load method and cleared by Release; CanEditCurrentFolderItems reports false
        /// while it is null.
        /// </summary>
        INoteSession _noteSession;

        public MaterialBoxViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            IWindowInformationService windowInformationService,
            INetworkStatusMonitor networkStatusMonitor,
            ICardClipViewModelFactory clipViewModelFactory,
            bool folderOnly,
            Func<IMaterialBoxItemViewModel, Task> renameFunc = null,
            Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc = null,
            Func<IMaterialBoxUnsupportedItemViewModel, Task> unsupportedItemPreviewFunc = null,
            Func<Task> addSubFolderFunc = null) {
            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._windowInformationService = windowInformationService;
            this._clipViewModelFactory = clipViewModelFactory;
            this._networkStatusMonitor = networkStatusMonitor;
            this._folderOnly = folderOnly;
            this._renameFunc = renameFunc;
            this._documentPreviewFunc = documentPreviewFunc;
            this._unsupportedItemPreviewFunc = unsupportedItemPreviewFunc;
            this._navigationStack = new Stack<MaterialBoxFolder>();
            this.IsSelecting = new BooleanViewModel();
            this.IsCheckMarkVisible = new BooleanViewModel();
            this._doubleBufferedContents = new MaterialBoxItemCollection[2];

            // The same ProcessState instance backs both GoToBack and the add-subfolder command.
            var processState = new ProcessState();
            this.GoToBackCommand = safeCommandFactory.FromSyncHandler(processState, this.GoToBack);
            this._ignoreDocumentGroupIds = new List<long>();
            // Without a handler, AddSubfolderCommand stays null.
            if (addSubFolderFunc != null) {
                this.AddSubfolderCommand = safeCommandFactory.FromAsyncHandler(processState, addSubFolderFunc);
            }


        }

        public MaterialBoxItemCollection FrontContents {
            get {
                // At depth 1 the front index is (1+1)%2 = 0, which is Content1; at depth 2 it is
                // Content2. Returns null before the first navigation or after Release.
                var frontIndex = this.GetFrontIndex(this.StackDepth);
                return this._doubleBufferedContents[frontIndex];
            }
        }

        public ICommand GoToBackCommand { get; }

        public bool CanGoToBack {
            // Requiring more than one entry means GoToBack always leaves a folder to Peek after
            // its Pop.
            get { return this._navigationStack.Count > 1; }
        }

        public int StackDepth {
            get { return this._navigationStack.Count; }
        }

        public IMaterialBoxItemCollection Content1 {
            get { return this._doubleBufferedContents[0]; }
        }

        public IMaterialBoxItemCollection Content2 {
            get { return this._doubleBufferedContents[1]; }
        }

        public BooleanViewModel IsSelecting { get; }

        public BooleanViewModel IsCheckMarkVisible { get; }

        public ICommand AddSubfolderCommand { get; }

        /// <summary>
        /// Needs a signed-in personal user and a built front collection; the answer then rests on
        /// the front folder's CanEditChildren for that user's role. NotifyFlipped raises its change
        /// after every navigation.
        /// </summary>
        public bool CanEditCurrentFolderItems {
            get {
                var user = this._noteSession?.SignedInUser?.PersonalUser;
                if (user == null) return false;

                var items = this.FrontContents;
                if (items == null) return false;

                var folder = items.Folder;
                return folder.CanEditChildren(user.Role);
            }
        }


        /// <summary>
        /// The back slot is the one that becomes front after a push or pop. With a push, depth d
        /// has back d%2, and depth d+1 has front (d+2)%2, the same slot. With a pop, depth d-1 has
        /// front d%2, again the same slot.
        /// </summary>
        int GetBackIndex(int stackDepth) {
            return stackDepth%2;
        }

        int GetFrontIndex(int stackDepth) {
            return (stackDepth + 1)%2;
        }

        /// <summary>
        /// Maps the replaced slot to its property name, so only that binding is refreshed.
        /// </summary>
        string GetBackContentsPropertyName(int stackDepth) {
            var backIndex = this.GetBackIndex(stackDepth);
            if (backIndex == 0) return nameof(this.Content1);
            return nameof(this.Content2);
        }

        string GetFrontContentsPropertyName(int stackDepth) {
            var fontIndex = this.GetFrontIndex(stackDepth);
            if (fontIndex == 0) return nameof(this.Content1);
            return nameof(this.Content2);
        }

        /// <summary>
        /// The StackDepth change is what moves the front slot, since FrontContents is computed from
        /// it. NavigateToLast raises these too, even though the depth stays the same there.
        /// </summary>
        void NotifyFlipped() {
            this.OnPropertyChanged(nameof(this.StackDepth));
            this.OnPropertyChanged(nameof(this.CanGoToBack));
            this.OnPropertyChanged(nameof(this.CanEditCurrentFolderItems));
        }

        /// <summary>
        /// The home folder is recognised by a DocumentGroupId matching the root's home, not by
        /// reference. It gets the true flag and the root's class folders, while any other folder
        /// gets false and an empty list. Every collection receives NavigateTo as its callback, so
        /// opening a subfolder from the list pushes it here.
        /// </summary>
        MaterialBoxItemCollection CreateContents(MaterialBoxFolder targetFolder) {
            if (this._materialBoxRoot != null && this._materialBoxRoot.HomeFolder.DocumentGroupId == targetFolder.DocumentGroupId) {
                return new MaterialBoxItemCollection(this._resourceLoader,
                                                     this._safeCommandFactory,
                                                     this._windowInformationService,
                                                     this._networkStatusMonitor,
                                                     this._noteSession,
                                                     this._clipViewModelFactory,
                                                     true,
                                                     this._materialBoxRoot.HomeFolder,
                                                     this._materialBoxRoot.ClassFolders,
                                                     this.NavigateTo,
                                                     this._renameFunc,
                                                     this._documentPreviewFunc,
                                                     this._unsupportedItemPreviewFunc,
                                                     this.IsSelecting,
                                                     this.IsCheckMarkVisible,
                                                     this._folderOnly,
                                                     this._ignoreDocumentGroupIds);
            }
            return new MaterialBoxItemCollection(this._resourceLoader,
                                                 this._safeCommandFactory,
                                                 this._windowInformationService,
                                                 this._networkStatusMonitor,
                                                 this._noteSession,
                                                 this._clipViewModelFactory,
                                                 false,
                                                 targetFolder,
                                                 new List<MaterialBoxFolder>(),
                                                 this.NavigateTo,
                                                 this._renameFunc,
                                                 this._documentPreviewFunc,
                                                 this._unsupportedItemPreviewFunc,
                                                 this.IsSelecting,
                                                 this.IsCheckMarkVisible,
                                                 this._folderOnly,
                                                 this._ignoreDocumentGroupIds);
        }

        void GoToBack() {
            if (!this.CanGoToBack) return;

            // The visible collection is only cancelled, not disposed, and stays in its slot. It is
            // disposed later, when a navigation overwrites that slot or Release runs.
            var previousFrontIndex = this.GetFrontIndex(this.StackDepth);
            var previousFrontContents = this._doubleBufferedContents[previousFrontIndex];
            previousFrontContents?.Cancel();

            // The back index and name are taken before Pop. At depth 3 the back slot is 1; after
            // Pop the depth is 2, whose front slot is (2+1)%2 = 1, so the rebuilt parent becomes
            // the front.
            var backIndex = this.GetBackIndex(this.StackDepth);
            var backContentsPropertyName = this.GetBackContentsPropertyName(this.StackDepth);

            // スタックから一段前のものを取得後、コンテンツのデータバインディング変更と前面背面の反転通知を順次行っていく
            this._navigationStack.Pop();
            // The parent is rebuilt fresh through CreateContents rather than taken from a kept
            // collection.
            var targetFolder = this._navigationStack.Peek();
            var contents = this.CreateContents(targetFolder);

            // The earlier occupant of the back slot is cancelled and disposed before being
            // replaced.
            this._doubleBufferedContents[backIndex]?.Cancel();
            this._doubleBufferedContents[backIndex]?.Dispose();
            this._doubleBufferedContents[backIndex] = contents;
            this.OnPropertyChanged(backContentsPropertyName);
            this.NotifyFlipped();
        }
        
        /// <summary>
        /// Rebuilds the folder on top of the stack into the current front slot without changing
        /// depth; RestoreFolderAsync uses it to refill the view after Release. Does nothing on an
        /// empty stack.
        /// </summary>
        public void NavigateToLast() {
            if (this._navigationStack.Count < 1) return;

            var frontIndex = this.GetFrontIndex(this.StackDepth);
            var frontContentsPropertyName = this.GetFrontContentsPropertyName(this.StackDepth);
            
            var targetFolder = this._navigationStack.Peek();
            var contents = this.CreateContents(targetFolder);
            
            this._doubleBufferedContents[frontIndex]?.Cancel();
            this._doubleBufferedContents[frontIndex]?.Dispose();
            this._doubleBufferedContents[frontIndex] = contents;
            this.OnPropertyChanged(frontContentsPropertyName);
            this.NotifyFlipped();
        }

        /// <summary>
        /// Serves as the callback of every collection and as the way the load methods seed the
        /// stack. From depth 0, front slot 1 is cancelled if present and the new collection goes
        /// into back slot 0. The push makes the depth 1, whose front is (1+1)%2 = 0, so Content1
        /// shows it.
        /// </summary>
        public void NavigateTo(MaterialBoxFolder targetFolder) {
            var previousFrontIndex = this.GetFrontIndex(this.StackDepth);
            var previousFrontContents = this._doubleBufferedContents[previousFrontIndex];
            previousFrontContents?.Cancel();
            
            var backIndex = this.GetBackIndex(this.StackDepth);
            var backContentsPropertyName = this.GetBackContentsPropertyName(this.StackDepth);

            var contents = this.CreateContents(targetFolder);

            this._doubleBufferedContents[backIndex]?.Cancel();
            this._doubleBufferedContents[backIndex]?.Dispose();
            this._doubleBufferedContents[backIndex] = contents;
            // The push must come before the notifications, because StackDepth and FrontContents
            // are read from the stack count.
            this._navigationStack.Push(targetFolder);
            this.OnPropertyChanged(backContentsPropertyName);
            this.NotifyFlipped();
        }

        /// <summary>
        /// Cancels, disposes and nulls both slots. The stack and _materialBoxRoot are left as they
        /// are, which lets RestoreFolderAsync return to the same folder when the home id is
        /// unchanged.
        /// </summary>
        public void Release() {
            if (this._doubleBufferedContents[0] != null) {
                this._doubleBufferedContents[0].Cancel();
                this._doubleBufferedContents[0].Dispose();
                this._doubleBufferedContents[0] = null;
            }
            if (this._doubleBufferedContents[1] != null) {
                this._doubleBufferedContents[1].Cancel();
                this._doubleBufferedContents[1].Dispose();
                this._doubleBufferedContents[1] = null;
            }
            this.IsSelecting.Value = false;
            this._noteSession = null;
            _ignoreDocumentGroupIds = new List<long>();
        }

        public async Task RestoreFolderAsync(INoteSession noteSession, CancellationToken cancellationToken) {
            this.IsSelecting.Value = false;
            this._noteSession = noteSession;
            // The ignore list is reset to empty here, unlike the two load methods, which take the
            // caller's list.
            this._ignoreDocumentGroupIds = new List<long>();

            var prevMaterialBoxRoot = this._materialBoxRoot;
            // The choice between resetting to home and rebuilding the stack top is made only after
            // this await.
            var materialBoxRoot = await this._noteSession.GetMaterialBoxRootAsync(cancellationToken);
            this._materialBoxRoot = materialBoxRoot;
            
            // ひとつ前のファイル群と違う場合はクリアして再描画する
            if (prevMaterialBoxRoot == null || prevMaterialBoxRoot.HomeFolder.DocumentGroupId != materialBoxRoot.HomeFolder.DocumentGroupId) {
                this._navigationStack.Clear();
                this.NavigateTo(this._materialBoxRoot.HomeFolder);
            }
            else {
                // With the same home id, the stack is kept and only its top is rebuilt. A previous
                // root of null, as after LoadPrivateFolder, always takes the reset branch instead.
                this.NavigateToLast();
            }
        }

        /// <summary>
        /// Unlike RestoreFolderAsync, this always clears the stack and opens the home folder.
        /// </summary>
        public async Task LoadHomeFolderAsync(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds, CancellationToken cancellationToken) {
            this.IsSelecting.Value = false;
            this._noteSession = noteSession;
            this._ignoreDocumentGroupIds = ignoreDocumentGroupIds;
            var materialBoxRoot = await this._noteSession.GetMaterialBoxRootAsync(cancellationToken);
            this._materialBoxRoot = materialBoxRoot;
            this._navigationStack.Clear();
            this.NavigateTo(this._materialBoxRoot.HomeFolder);
            
        }

        /// <summary>
        /// Runs synchronously because it needs no root. _materialBoxRoot is cleared, so
        /// CreateContents builds the private folder through its non-home branch.
        /// </summary>
        public void LoadPrivateFolder(INoteSession noteSession, IReadOnlyCollection<long> ignoreDocumentGroupIds) {
            this.IsSelecting.Value = false;
            this._noteSession = noteSession;
            this._ignoreDocumentGroupIds = ignoreDocumentGroupIds;
            this._materialBoxRoot = null;

            var signedInUser = noteSession.SignedInUser;
            // The folder name is the Code_PrivateFolderNameFormat resource filled with the
            // signed-in user's formatted name.
            var privateFolder = MaterialBoxFolder.CreatePrivateFolder(string.Format(this._resourceLoader.GetString("Code_PrivateFolderNameFormat"), UserNameFormatter.Format(signedInUser.PersonalUser)));
            // After the clear, the private folder is the only stack entry, so CanGoToBack stays
            // false there.
            this._navigationStack.Clear();
            this.NavigateTo(privateFolder);
        }
    }
}
