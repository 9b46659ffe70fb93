/*
 * Holds one user's local storage context: the owner's ID, four storage folders (recent document
 * pages, edit histories, recovery files and opened-file information) and a private semaphore. The
 * constructor rejects a null argument with ArgumentNullException before storing anything. The ID
 * and folders are get-only properties set only in the constructor, so they cannot change for the
 * life of the context. The semaphore is created in the constructor with one slot, so at most one
 * caller can hold it at a time.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Core;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Collections;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Models.Users;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.Directories;
using QuataTix.Logic.Models.Inks;
using SQLite;

namespace QuataTix.Logic.Services.Local
{
    /// <summary>
    /// 端末内ファイルリポジトリのハブ
    /// </summary>
    public partial class LocalDataRepositoryHub
    {
        #region IDisposable

        /// <summary>
        /// 端末内ファイルリポジトリのハブのユーザ コンテキスト
        /// </summary>
        public sealed class UserContext : IUserContext
        {
            /// <summary>
            /// 所有者のユーザの ID を取得します。
            /// </summary>
            public UserGuid OwnerUserId { get; }

            /// <summary>
            /// 最近使ったドキュメントが保存されているフォルダを取得します。
            /// </summary>
            public IStorageFolder RecentDocumentPagesFolder { get; }

            /// <summary>
            /// 編集履歴が保存されているフォルダを取得します。
            /// </summary>
            public IStorageFolder DocumentEditHistoriesFolder { get; }

            /// <summary>
            /// リカバリ ファイルが保存されているフォルダを取得します。
            /// </summary>
            public IStorageFolder RecoveryFilesFolder { get; }

            /// <summary>
            /// 開いたファイルの情報が保存されているフォルダを取得します。
            /// </summary>
            public IStorageFolder OpenedFilesFolder { get; }

            /// <summary>
            /// ミューテックス
            /// </summary>
            private SemaphoreSlim _mutex;

            /// <summary>
            /// シノプティック テーブル
            /// </summary>
            LocalSynopticTableFile _synopticTable = null;

            /// <summary>
            /// ドキュメント リスト キャッシュ
            /// </summary>
            CachedDocumentIdContainer _documentIdCache = null;

            /// <summary>
            /// 初期化します。
            /// </summary>
            /// <param name="ownerUserId">
            /// 所有者のユーザの ID
            /// </param>
            /// <param name="recentDocumentPagesFolder">
            /// 最近使ったドキュメントが保存されているフォルダ
            /// </param>
            /// <param name="documentEditHistoriesFolder">
            /// 編集履歴が保存されているフォルダ
            /// </param>
            /// <param name="recoveryFilesFolder">
            /// リカバリ ファイルが保存されているフォルダ
            /// </param>
            /// <param name="openedFilesFolder">
            /// 開いたファイルの情報が保存されているフォルダを取得します。
            /// </param>
            internal UserContext(
                UserGuid ownerUserId,
                IStorageFolder recentDocumentPagesFolder,
                IStorageFolder documentEditHistoriesFolder,
                IStorageFolder recoveryFilesFolder,
                IStorageFolder openedFilesFolder)
            {
                #region 引数の検査

                // Every argument is checked before any field or property is assigned. A null
                // argument therefore leaves no partly built context. When several arguments are
                // null, the first failing check in this order decides which exception is thrown.
                if (ownerUserId == null)
                    throw new ArgumentNullException("OwnerUserId");
                if (recentDocumentPagesFolder == null)
                    throw new ArgumentNullException("RecentDocumentsFolder");
                if (documentEditHistoriesFolder == null)
                    throw new ArgumentNullException("DocumentEditHistoriesFolder");
                if (recoveryFilesFolder == null)
                    throw new ArgumentNullException("RecoveryFilesFolder");
                if (openedFilesFolder == null)
                    throw new ArgumentNullException("OpenedFilesFolder");

                #endregion

                // Get-only auto-properties can be assigned only here. Each folder reference stays
                // the same object for as long as the context exists.
                this.OwnerUserId = ownerUserId;
                this.RecentDocumentPagesFolder = recentDocumentPagesFolder;
                this.DocumentEditHistoriesFolder = documentEditHistoriesFolder;
                this.RecoveryFilesFolder = recoveryFilesFolder;
                this.OpenedFilesFolder = openedFilesFolder;
                // The initial count and the maximum count are both 1. WaitAsync lets one holder in
                // and makes the next caller wait until Release. Releasing while the count is
                // already 1 throws SemaphoreFullException.
                _mutex = new SemaphoreSlim(1, 1);
            }
        }

        #endregion
    }
}
