using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using SQLite;

namespace QuataTix.Services.Local
{
    // Members of another version of LocalDatabaseQueryExtension, out of the build (QuataTix.csproj: src/**/*.OtherVersion.cs).
    public static partial class LocalDatabaseQueryExtension
    {

        /// <summary>
        /// Matches on the subject's server, tag and user. The result order is not specified.
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(this SQLiteConnection connection, LocalSubject subject)
        {
            return await connection
                .QueryAsync<LocalUserGroup>(
                    "select * from UserGroups where ServerUri = ? and SubjectTag = ? and UserSerial = ?",
                    subject.ServerUri, subject.Tag, subject.UserSerial);
        }

        public static async Task<int> SetMissingToCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var result = 0;
            switch (queryTypes)
            {
                case CourseQueryTypes.WithMissing:
                    var courses = await connection.ListDefaultGroupCoursesAsync(signedInUser, false);
                    // The default-group course ids come first, then the four scoped updates. The
                    // counts are summed, so the flag on the default group is raised only when at
                    // least one row actually changed. Any value other than WithMissing changes
                    // nothing and returns 0.
                    result += await connection.SetMissingToCoursesAsync(signedInUser, courses.ConvertAll(x => x.LocalId));
                    result += await connection.SetMissingToOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToCoursesInSchoolAsync(signedInUser);
                    result += await connection.SetMissingToArchiveOwnCoursesAsync(signedInUser);
                    result += await connection.SetMissingToArchiveCoursesInSchoolAsync(signedInUser);
                    if (result > 0)
                    {
                        // This runs after the course updates because it depends on their combined
                        // row count.
                        await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, true);
                    }
                    break;
            }

            return result;
        }

        public static async Task ClearCourseMissingAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // The default-group flag is cleared first, then every own and school course, archived
            // or not, via the Default branch.
            await connection.UpdateDefaultGroupCoursesMissingAsync(signedInUser, false);
            await connection.ClearCoursesAsync(signedInUser, CourseQueryTypes.Default);
        }

        public static async Task<int> ClearCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var result = 0;
            switch (queryTypes)
            {
                case CourseQueryTypes.Default:
                    result += await connection.ClearOwnCoursesAsync(signedInUser);
                    result += await connection.ClearCoursesInSchoolAsync(signedInUser);
                    result += await connection.ClearArchiveOwnCoursesAsync(signedInUser);
                    result += await connection.ClearArchiveCoursesInSchoolAsync(signedInUser);
                    break;
            }

            return result;
        }

        public static async Task<List<string>> ListArchiveCourseCreationYearsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql =
                @"select distinct Courses.CreatedYear from Courses 
where Courses.ServerUri = ? 
and Courses.IsSentToArchive = 1
order by Courses.CreatedYear desc";

            // Years are compared as text, so the descending order is chronological only while
            // every year has the same number of digits. This query is not limited to one user.
            return await connection.QueryAsync<string>(sql, signedInUser.ServerInformation.UriString);
        }


        public static async Task<List<LocalNote>> ListUploadTargetNotesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            const string sql = @"select * from Notes left outer join Courses on Notes.LocalCourseId = Courses.LocalId where Notes.ServerUri = ? and Notes.UserSerial = ? and Notes.IsModified = 1";
            var notes = await connection.QueryAsync<LocalNote>(sql, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
            // Filtering happens in memory after the query. Comparing a null ForceUploadAt with the
            // lifted <= operator yields false, so notes without a force time are excluded, as in
            // the SQL version. The time is read again for each row.
            return notes?.Where(x => !x.IsDeleted && !x.IsReserved && x.ForceUploadAt <= DateTime.UtcNow).ToList();
        }

    }
}
