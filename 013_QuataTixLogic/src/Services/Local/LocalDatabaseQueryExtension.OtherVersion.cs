// Members of another version of LocalDatabaseQueryExtension, moved here unchanged from
// LocalDatabaseQueryExtension.CourseAndNoteState.cs: they read CourseScheduledStudyGroups rows as
// subjects with a course id and a year, which this version's LocalSubject lacks, and collide with
// the archive course queries of LocalDatabaseQueryExtension.Archives.cs, which the callers use.

using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// 年度指定でユーザーグループに以前設置されていた授業で、
        /// 教員本人が作成したものの一覧を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="groupId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        private static async Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(
            this SQLiteConnection connection,
            Guid groupId,
            string year
            )
        {
            // The CourseScheduledStudyGroups rows are mapped onto LocalSubject, and the year
            // filter runs in memory after loading every row for the group.
            var subjectTask = await connection.QueryAsync<LocalSubject>("select * from CourseScheduledStudyGroups where GroupId = ?", groupId.ToString());
            var subjects = subjectTask.Where(subject => subject.Year == year).ToList();
            var courses = new List<LocalCourse>();

            foreach (var subject in subjects)
            {
                // ユーザーグループから参照できるコースからIdを取得する
                var course = await connection.Table<LocalCourse>().FirstOrDefaultAsync(x => x.Id == subject.Course_Id);
                
                courses.Add(course);
            }

            var scheduledLocalCourseViews = courses
                .Select(course => new LocalCourseView(course))
                .Where(courseView => courseView != null && courseView.IsScheduled)
                .OrderBy(courseView => courseView.WeekDay)
                .ThenBy(courseView => courseView.Number)
                .ToList();

            return scheduledLocalCourseViews;
        }

        /// <summary>
        /// 年度指定でユーザーグループに以前設置されていた授業で、
        /// 教員本人が作成していないものの一覧を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="groupId"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        private static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(
            this SQLiteConnection connection,
            Guid groupId,
            string year)
        {
            var subjectTask = await connection.QueryAsync<LocalSubject>("select * from CourseScheduledStudyGroups where GroupId = ?", groupId.ToString());
            var subjects = subjectTask.Where(subject => subject.Year == year).ToList();
            var courses = new List<LocalCourse>();

            foreach (var subject in subjects)
            {
                // ユーザーグループから参照できるコースからIdを取得する
                var course = await connection.Table<LocalCourse>().FirstOrDefaultAsync(x => x.Id == subject.Course_Id);

                courses.Add(course);
            }

            var scheduledLocalCourseViews = courses
                .Select(course => new LocalCourseView(course))
                .Where(courseView => courseView != null && courseView.IsScheduled)
                .OrderBy(courseView => courseView.WeekDay)
                .ThenBy(courseView => courseView.Number)
                .ToList();

            return scheduledLocalCourseViews;
        }
    }
}
