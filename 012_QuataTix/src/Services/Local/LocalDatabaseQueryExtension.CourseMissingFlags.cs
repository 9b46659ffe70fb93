/*
 * Keeps per-user course flags current in the local SQLite Courses table by listing the years of
 * archived courses and by marking and clearing an IsMissing flag. Every statement is limited to
 * one server URI and user serial, which are taken from the signed-in user and bound to positional
 * parameters. SetCourseMissingAsync and ClearCourseMissingAsync turn a CourseQueryTypes
 * combination into exactly one update. The clear statements reset IsOwn or InSchool only on rows
 * whose IsMissing is set, so rows must be marked before a clear has any effect.
 */
using QuataTix.Models.Local;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataTix.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        #region 高速化用 SQL 文

        /// <summary>
        /// CreatedAt is read as .NET ticks. Dividing by 10^7 gives seconds since year 1, and
        /// subtracting 62135596800 gives Unix time. For example, 635556672000000000 ticks becomes
        /// 1420070400, which is 2015-01-01 UTC; the local year may differ. Rows with a zero or null
        /// CreatedAt contribute the fixed value '2014'. The union removes duplicate years, and the
        /// strings are sorted in descending order.
        /// </summary>
        const string _selectSignedInUserWithCourseArchivesSql = " select Value from (\r\n" +
            "select strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') as Value \r\n" +
            "from Courses \r\n" +
            "where CreatedAt <> 0 and (IsOwn <> 0 or InSchool <> 0 ) and IsArchive <> 0 and ServerUri = ? and UserSerial = ?\r\n" +
            "union \r\n" +
            "select '2014' as Value \r\n" +
            "from Courses \r\n" +
            "where (CreatedAt = 0 or CreatedAt is null ) and ( IsOwn <> 0 or InSchool <> 0 ) and IsArchive <> 0 and ServerUri = ? and UserSerial = ?\r\n" +
            ") order by Value desc";

        /// <summary>
        /// Resets IsMissing on all of this user's rows, whatever their other flags are.
        /// </summary>
        const string _setCourseNoMissingSql = "update Courses set IsMissing = 0 where IsMissing <> 0 and ServerUri = ? and UserSerial = ?";
        /// <summary>
        /// Marks only archived rows that are in school; own archived rows are marked by a different
        /// method.
        /// </summary>
        const string _setMissingToArchiveCoursesInSchoolSql = "update Courses set IsMissing = 1 where InSchool <> 0 and IsArchive <> 0 and ServerUri = ? and UserSerial = ?";
        /// <summary>
        /// A null IsArchive counts as not archived, so such rows are cleared here.
        /// </summary>
        const string _clearOwnCoursesSql = "update Courses set IsOwn = 0 where IsOwn <> 0 and IsMissing <> 0 and ( IsArchive = 0 or IsArchive is null ) and ServerUri = ? and UserSerial = ?";
        const string _clearCoursesInSchoolSql = "update Courses set InSchool = 0 where InSchool <> 0 and IsMissing <> 0 and ( IsArchive = 0 or IsArchive is null ) and ServerUri = ? and UserSerial = ?";
        /// <summary>
        /// This is the archived counterpart of the statement above; together they cover every
        /// IsArchive value.
        /// </summary>
        const string _clearArchiveOwnCoursesSql = "update Courses set IsOwn = 0 where IsOwn <> 0 and IsMissing <> 0 and IsArchive <> 0 and ServerUri = ? and UserSerial = ?";
        const string _clearArchiveCoursesInSchoolSql = "update Courses set InSchool = 0 where InSchool <> 0 and IsMissing <> 0 and IsArchive <> 0 and ServerUri = ? and UserSerial = ?";

        #endregion

        #region Transaction (データベースとの紐付け)

        /// <summary>
        /// Returns distinct year strings, newest first. The list is empty if the user has no
        /// archived own or in-school courses.
        /// </summary>
        public static async Task<List<string>> SelectYearsAsync(this SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // The URI and Id are passed twice because each branch of the union has its own pair of
            // placeholders, and the order of the values must match them.
            var result = await connection.QueryAsync<LocalStringView>(_selectSignedInUserWithCourseArchivesSql,
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id,
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            return result.Select(entry => entry.Value).ToList();
        }

        public static async Task SetCoursesNoMissingAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // The count of affected rows is discarded, unlike in the other update wrappers.
            await connection.ExecuteAsync(_setCourseNoMissingSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<int> SetMissingToArchiveCoursesInSchoolAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(_setMissingToArchiveCoursesInSchoolSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<int> ClearArchiveOwnCoursesAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(_clearArchiveOwnCoursesSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<int> ClearArchiveCoursesInSchoolAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(_clearArchiveCoursesInSchoolSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<int> ClearOwnCoursesAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(_clearOwnCoursesSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        public static async Task<int> ClearCoursesInSchoolAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(_clearCoursesInSchoolSql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Returns the number of rows marked, as reported by whichever update is chosen.
        /// </summary>
        public static async Task<int> SetCourseMissingAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var isInSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            // && binds tighter than ||, so this throws when neither flag is set or when both are.
            // For example, IsOwn|InSchool throws.
            if (!isOwn && !isInSchool || isOwn & isInSchool) throw new ArgumentException();
            // Only the IsArchive flag chooses between the archive and non-archive updates; other
            // flags do not change the choice.
            if (queryTypes.HasFlag(CourseQueryTypes.IsArchive))
            {
                return isOwn
                    ? await connection.SetMissingArchiveOwnCoursesByUserGroupAsync(signedInUser)
                    : await SetMissingToArchiveCoursesInSchoolAsync(connection, signedInUser);
            }

            else
            {
                // For non-archived courses, own courses are marked through the Attend variant.
                return isOwn
                    ? await connection.SetMissingAttendCoursesByUserGroupAsync(signedInUser)
                    : await connection.SetMissingSchoolCoursesByUserGroupAsync(signedInUser);
            }
        }

        public static async Task<int> ClearCourseMissingAsync(SQLite.SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var isInSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            if (!isOwn && !isInSchool || isOwn & isInSchool) throw new ArgumentException();

            // Uses the same flag mapping as SetCourseMissingAsync, so a marking call and a
            // clearing call with the same flags act on the same group of courses.
            if (queryTypes.HasFlag(CourseQueryTypes.IsArchive))
            {
                return isOwn
                    ? await ClearArchiveOwnCoursesAsync(connection, signedInUser)
                    : await ClearArchiveCoursesInSchoolAsync(connection, signedInUser);
            }

            else
            {
                return isOwn
                    ? await ClearOwnCoursesAsync(connection, signedInUser)
                    : await ClearCoursesInSchoolAsync(connection, signedInUser);
            }
        }

        #endregion
    }
}
