using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Data.Remote;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote.Entities;
using QuataTix.Resources;
using QuataTix.Services.Authorization;
using QuataTix.Services.Local;
using QuataTix.Services.Populating;
using QuataTix.Services.Remote;
using QuataTix.Services.Storage;
using QuataTix.Services.Synchronization;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext :
		IUserContext
	{
        // コースのリスト取得（教員向け）
        #region コースのリスト取得
        // コースグループのリストを取得。
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForTeacherAsync(
            bool isOwn = true,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // インスタンスの初期化。
            var list = new List<LocalCourseGroupView>();

            // SQLiteに接続する（Connectionは使いまわす。毎回ロック解除の確認が行われる問題を防げる）。
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // 参加してるグループを連絡帳順に取得する。
                var userGroups = await connectionHandle.Connection.ListUserGroupsAsync(_signedInUser, isOwn);

                // グループごとのコースを取得する。
                foreach (var userGroup in userGroups)
                {
                    // キャンセルされたかも知れないので。
                    cancellationToken.ThrowIfCancellationRequested();

                    // グループが担当するコースを取得する。
                    var courses = await connectionHandle.Connection.ListCoursesByUserGroupAsync(userGroup.LocalId, isOwn);

                    // 結果に追加する。
                    list.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, courses));
                }
            }

            // 結果を返す。
            return list;
        }

        // 担当コースを最新化してから、自分のコースグループのリストを取得。
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> UpdateAndListOwnCoursesForTeacherAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // 担当コースを最新化する（無操作判断でOK）。
            if (!(await this.TryUpdateCoursesForTeacherAsync(false, cancellationToken)))
                return null;

            // 結果を返す。
            return await this.ListCoursesForTeacherAsync(true, cancellationToken);
        }

        // 所属コースを最新化してから、学校内のコースグループのリストを取得。
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> UpdateAndListCoursesInSchoolAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // 所属コースを最新化する（無操作判断でOK）。
            if (!(await this.TryUpdateCoursesInSchoolAsync(false, cancellationToken)))
                return null;

            // 結果を返す。
            return await this.ListCoursesForTeacherAsync(false, cancellationToken);
        }
        #endregion // コースのリスト取得

        // コースのリスト取得（生徒向け）
        #region 生徒向けコースのリスト取得
        // コースグループのリストを取得。
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForStudentAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // インスタンスの初期化。
            var list = new List<LocalCourseGroupView>();

            // SQLiteに接続する（Connectionは使いまわす。毎回ロック解除の確認が行われる問題を防げる）。
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // 参加してるグループを連絡帳順に取得する。
                var userGroups = await connectionHandle.Connection.ListUserGroupsAsync(_signedInUser, true);

                // グループごとのコースを取得する。
                foreach (var userGroup in userGroups)
                {
                    // キャンセルされたかも知れないので。
                    cancellationToken.ThrowIfCancellationRequested();

                    // グループが参加するコースを取得する。
                    var courses = await connectionHandle.Connection.ListCoursesByUserGroupAsync(userGroup.LocalId, true);

                    // 結果に追加する。
                    list.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, courses));
                }
            }

            // 結果を返す。
            return list;
        }

        // 参加コースを最新化してから、コースグループのリストを取得。
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> UpdateAndListCoursesForStudentAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // 参加コースを最新化する（無操作判断でOK）。
            if (!(await this.TryUpdateCoursesForStudentAsync(false, cancellationToken)))
                return null;

            // 結果を返す。
            return await this.ListCoursesForStudentAsync(cancellationToken);
        }
        #endregion // 生徒向けコースのリスト取得
    }
}
