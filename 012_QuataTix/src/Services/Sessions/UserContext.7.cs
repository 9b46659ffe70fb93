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
            // This query is deferred and is enumerated twice, once for the ids and once in the
            // loop. The subjects sequence must therefore give the same items each time it is
            // enumerated. Disabled subjects are left out of both the lookup and the result.
            var enabledSubjects = subjects.Where(e => e.Enabled);
            var userGroupIds = enabledSubjects.Select(s => s.UserGroupId).Distinct();
            // Distinct ids let one query fetch the actors of every group, rather than one query
            // per subject.
            var actors = await handle.GetUserGroupActorsAsync(userGroupIds);

            var result = new List<KeyValuePair<LocalSubject, string>>();
            foreach (var subject in enabledSubjects)
            {
                // The nickname is that of the first actor in the subject's group. It is null when
                // no actor matches, but the subject is still added. Result order follows the
                // enabled subjects.
                result.Add(
                    new KeyValuePair<LocalSubject, string>(
                        subject,
                        actors.Where(r => r.UserGroupId == subject.UserGroupId).Select(r => r.Nickname).FirstOrDefault()));
            }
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
        private async Task<List<KeyValuePair<LocalSubject, string>>> GetTeachersOfSubjectAsync(IEnumerable<LocalSubject> subjects, CancellationToken cancellationToken)
        {

            var response = await _remoteConnection.Call(
                    IsSignedIn,
                async remote => await remote.ListSubjectExistenceUserGroupsAsync((long)_signedInUser.Id, cancellationToken),
                cancellationToken);
            if (response == null)
                return new List<KeyValuePair<LocalSubject, string>>();

            InvalidateHandled(response.Warning);
            // 先生(ユーザーグループ)のニックネームを携帯にして取得します。
            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                List<KeyValuePair<LocalSubject, string>> ret = new List<KeyValuePair<LocalSubject, string>>();

                // The pairs are built from the subjects passed in. The response above only decides
                // whether an empty list comes back first.
                ret = await GetUserGroupsGroupBySubjectAsync(subjects, handle);

                return ret;
            }
        }

        /// <summary>
        /// 先生が受講科目を代理登録しようとする時に、同じ科目が自分の SystemGroup に登録されていないか
        /// 調べ、登録していた場合は SameNameSubjectException をスローします。
        /// 登録していない場合は何も処理が行われません。
        /// </summary>
        public async Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {

            // Only student-category groups are checked. Any other group type returns with no
            // remote call at all.
            if (userGroup.GroupType == RemoteUserGroup.CategoryForStudents)
            {
                // Equals(object, object) on strings compares exactly, so the match is
                // case-sensitive and a null name matches only a null subjectName.
                var subjects = (await ListSubjectsAsync(cancellationToken, null))
                    .Where(s => Equals(s.Subject.Name, subjectName))
                    .ToList();
                if (subjects.Count > 0)
                {

                    // 同じ科目の先生一覧にも登録されている場合は先生桁を先に出す
                    var teachers = await GetTeachersOfSubjectAsync(subjects.Select(s => s.Subject), cancellationToken);
                    // Only Name and UserGroupId are carried over, because those two values form
                    // the join key below.
                    var exteachers = teachers.Select(e => new LocalSubject() { Name = e.Key.Name, UserGroupId = e.Key.UserGroupId }).ToList();
                    // Anonymous types compare by value, so a subject joins only when both its name
                    // and its group id match. Duplicate pairs on either side multiply the joined
                    // rows.
                    var candidates = exteachers.Join(
                        subjects,
                        o => new { Name = o.Name, UserGroupId = o.UserGroupId },
                        i => new { Name = i.Subject.Name, UserGroupId = i.Subject.UserGroupId },
                        (o, i) => new KeyValueView<string, long>(o.Name, o.UserGroupId));

                    //競合科目がまったくないか、存在していても管理者権限を持っていない場合はスルーする
                    if (candidates.Count() > 1)
                        throw new SameNameSubjectException(subjects.FirstOrDefault().Subject.Name);
                }
            }
        }

        /// <summary>
        /// 受講科目の競合科目の一覧を取得します。先生桁で受講科目を作ったあとは Enabled のものは入っていない
        /// 状態になるので Enabled 扱いは抑止しています。
        /// 受講科目の登録を買うんするタイミングで present　がなく、ダイアログは裏で表示されるので早めにこの 
        /// メソッドをよんでおきます。
        /// </summary>
        /// <param name="userGroup"></param>
        /// <param name="subjectName"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>科目の一覧とその科目をかけているかのflag</returns>
        public async Task<Tuple<List<KeyValuePair<LocalSubject, string>>, bool>> ListConflictSubjectsAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {
            //先生桁の2行目をもってきて、有効でないか
            var info = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.GetUserGroupInfoAsync((long)_signedInUser.Id, (long)userGroup.Id, cancellationToken),
                cancellationToken);
            //先生桁の登録で不具合が起こっている場合
            if (info == null || info.Second == null)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);
            //無効なら return
            if (!info.Second.Enabled)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);

            // 先生桁だった場合はここまでで十分。
            if (userGroup.GroupType == RemoteUserGroup.CategoryForTeachers)
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(new List<KeyValuePair<LocalSubject, string>>(), false);

            // 受講科目を登録してくれていれば少なくともこの時点では enabled = false になっているはずだが
            // ユーザーが手動で解除してしまうことも考えられる。redis キャッシュを無視して調べるかの
            // フラグを渡しておく
            var args = new WrappedArgument<bool>();
            // IsForce is set because the server-side cache may still show a subject as enabled
            // when the user has manually reversed it.
            args.IsForce = true;

            var response = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.ListSubjectExistenceUserGroupsWithArgAsync((long)_signedInUser.Id, args, cancellationToken),
                cancellationToken);
            if (response == null)
                return null;

            InvalidateHandled(response.Warning);

            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                var ret = await GetUserGroupsGroupBySubjectAsync(response, handle);
                // Exact name match, the same as in ThrowIfExistSameNameOwnSubjectAsync. Note that
                // this is a deferred query over ret.
                var rret = ret.Where(e => Equals(e.Key.Name, subjectName));

                // True when at least one same-named subject already belongs to the group that was
                // passed in.
                bool selfCording = rret.Where(e => e.Key.UserGroupId == (long)userGroup.Id).Count() > 0;

                // Only Name and UserGroupId are copied into the new LocalSubject. All other fields
                // keep their defaults, while the nickname value is kept.
                var retList = rret.Select(item1 => new KeyValuePair<LocalSubject, string>(
                    new LocalSubject()
                    {
                        Name = item1.Key.Name,
                        UserGroupId = item1.Key.UserGroupId,
                    }, item1.Value)).ToList();
                return new Tuple<List<KeyValuePair<LocalSubject, string>>, bool>(retList, selfCording);
            }

        }

        /// <summary>
        /// 科目を受講できるようにし、科目を含むユーザーグループのタイムラインにアクセスできるようにします。
        /// </summary>
        public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            var courses = await _remoteConnection.Call(
                IsSignedIn,
                async remote => await remote.CreateCourseFromSubjectAsync((long)subject.Id, (long)userGroup.Id, cancellationToken),
                cancellationToken);
            if (courses == null)
                return null;

            // The stored value is the server's UpdatedAt. A later identical key overwrites the
            // earlier one, so the last write wins.
            _receivedCourses["" + courses.Id] = (long)subject.UpdatedAt;
            _receivedCategories["" + subject.Id] = (long)subject.UpdatedAt;
            _receivedCategories["" + userGroup.Id] = (long)userGroup.UpdatedAt;
            return await CacheCoursesAndGetView(courses, userGroup, cancellationToken);
        }

        /// <summary>
        /// 新しく科目の登録を行う際に入力する科目の候補の名前を返す
        /// string 配列を返す
        /// </summary>
        public async Task<List<string>> ListSubjectSuggestionNamesAsycn(long userGroupId, CancellationToken cancellationToken)
        {
            var response = await _remoteConnection.CallSingle(
                IsSignedIn,
                async remote => await remote.ListSubjectSuggestionNamesAsycn((long)_signedInUser.Id, userGroupId, cancellationToken),
                cancellationToken);

            return response;
        }

        /// <summary>
        /// 書類の返信内容を送信します。
        /// </summary>
        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // This is a fixed 500 ms pause. Cancelling during the pause throws before the database
            // or the server is touched.
            await Task.Delay(500, cancellationToken);
            using (var handle = _localDatabaseService.GetConnectionHandle())
            {
                var results = await handle.GetDocumentResultStudentUploadWithAttributeAsync(documentId, (long)_signedInUser.Id);
                var task = await _remoteConnection
                    .CallSingle(
                    IsSignedIn,
                    async remote => await remote.GetTaskInformationAsync((long)_signedInUser.Id, documentId, cancellationToken),
                    cancellationToken);

                var mode = TaskSubmissionMode.None;
                // When the task lookup fails, or TaskAttribute is null, the mode stays None. Any
                // other integer is cast to the enum as it is.
                if (task != null)
                    mode = (TaskSubmissionMode)(task.TaskAttribute??(int)mode);


                // Select is lazy, so each FileReference is created when the upload call enumerates
                // files. That happens while the handle is still open, and enumerating again
                // creates new objects.
                var files = results.Select(e =>
                {
                    return new FileReference()
                    {
                        FileId = e.BlobId,
                        Source = new RemoteFileAccessor(e, this.ArchiveService),
                        Name = e.Name,
                        Size = (uint)e.BlobSize,
                        DocumentResultId =e.Id,
                        ScoreAbility = e.ScoreAbility ??Score.None,
                        ScoreCreativity = e.ScoreCreativity ?? Score.None,
                        ScoreExpressivity = e.ScoreExpressivity ?? Score.None,
                        ScoreWithoutAssessment = e.ScoreWithoutAssessment??false,
                    };
                });

                // The upload runs inside the using block, so the connection handle stays open
                // until it has finished.
                await _remoteConnection.Call(IsSignedIn, async remote =>
                    await remote.PutTaskResorcesFilesAsync((long)_signedInUser.Id, (long)documentId, files, mode, cancellationToken, progress), cancellationToken);
            }
        }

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
        }
    }
}
