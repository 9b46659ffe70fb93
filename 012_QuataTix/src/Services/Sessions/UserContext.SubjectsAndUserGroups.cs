using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Windows.Storage;
using System.ComponentModel.DataAnnotations;
using DravoNia.UI;
using DravoNia.Foundation;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Cards;
using QuataTix.Models.Remote;
using DravoNia.Logging;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// ユーザーセッションの状態を追跡し、ローカルに反映します。
    /// <para>LocalServer から スナップショットを取得すると、即時に状態が反映されます。</para>
    /// <para>Server から通知を受けた場合は、ローカルやサーバーに反映するかをユーザーに確認します。</para>
    /// </summary>
    public sealed partial class UserContext
        : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// ローカルデータベースの読み書きを開始する前に呼び出します。
        /// </summary>
        public async Task<IUserTransaction> BeginLocalTransactionAsync(CancellationToken cancellationToken, Guid localNoteId)
        {

            return await UserTransaction.BeginAsync(_localDatabaseService, _localDataRepository, _signedInUser, localNoteId, cancellationToken);
        }

        /// <summary>
        /// 現在進行中の授業科目のユーザーグループの連絡先からニックネームを取得します。
        /// </summary>
        /// <param name="subjects"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        private static async Task<List<KeyValuePair<LocalSubject, string>>> GetUserGroupsGroupBySubjectAsync(IEnumerable<LocalSubject> subjects,SQLiteConnectionHandle handle)
        {
            // Each subject is paired with the name of the first user group it is held in, or null when there is none.
            var result = new List<KeyValuePair<LocalSubject, string>>();
            foreach (var subject in subjects)
                result.Add(new KeyValuePair<LocalSubject, string>(subject, (await handle.Connection.ListUserGroupsBySubjectAsync(subject)).Select(g => g.Name).FirstOrDefault()));
            return result;
        }

        /// <summary>
        /// 引数で指定した科目をすでに登録済みかを判定します。科目が存在する場合は所属ユーザーの連絡先のニックネーム
        /// を取得して返します。存在しない場合は　null をかえします。
        /// <para>所属しているユーザーの連絡先のニックネームを取得できないときは null を返します</para>
        /// <para>通信に失敗すると科目は登録されていないものとして空の一覧を返します。</para>
        /// </summary>
        /// <param name="subjects"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private Task<List<KeyValuePair<LocalSubject, string>>> GetTeachersOfSubjectAsync(IEnumerable<LocalSubject> subjects, CancellationToken cancellationToken) => DetailOwnSubjectsAsync(subjects, cancellationToken);

        /// <summary>
        /// 先生が受講科目を代理登録しようとする時に、同じ科目が自分の SystemGroup に登録されていないか
        /// 調べ、登録していた場合は SameNameSubjectException をスローします。
        /// 登録していない場合は何も処理が行われません。
        /// </summary>
        public Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken) => ValidateSubjectAndUserGroupAsync(userGroup, subjectName, cancellationToken);

        /// <summary>
        /// 科目を受講できるようにし、科目を含むユーザーグループのタイムラインにアクセスできるようにします。
        /// </summary>
        public Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken) => CreateCourseAndGetViewAsync(subject, userGroup, cancellationToken);

        /// <summary>
        /// 新しく科目の登録を行う際に入力する科目の候補の名前を返す
        /// string 配列を返す
        /// </summary>
        public Task<List<string>> ListSubjectSuggestionNamesAsycn(long userGroupId, CancellationToken cancellationToken) => ListSubjectSuggestionNamesAsync(userGroupId, cancellationToken);

        /// <summary>
        /// 書類の返信内容を送信します。
        /// </summary>
        public Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress) => ReplyDocumentWithThumbnailsAsync(documentId, cancellationToken, progress);

        /// <summary>
        /// Pairs a note header with its card body. Both are set once in the constructor and are
        /// read-only after that.
        /// </summary>
        private class UploadingNoteEntry
        {
            public UploadingNoteEntry(LocalNote header, CardClip body)
            {
                this.Header = header;
                this.Body = body;
            }

            public LocalNote Header { get; }

            public CardClip Body { get; }

            /// <summary>The asset groups of Body, set while they upload.</summary>
            public List<IGrouping<Guid, QuataTix.Models.Assets.AssetFile>> AssetGroup { get; set; }

            /// <summary>The last progress of the body's own upload.</summary>
            public AmountOfDataTransferred Total { get; set; }
        }
    }
}
