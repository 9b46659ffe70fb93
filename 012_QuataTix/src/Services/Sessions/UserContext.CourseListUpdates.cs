using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext :
		IUserContext
	{
        #region コースのリスト取得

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
        #region 生徒向けコースのリスト取得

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
