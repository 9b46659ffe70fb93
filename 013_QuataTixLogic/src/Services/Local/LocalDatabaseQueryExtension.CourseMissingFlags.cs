using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

using SQLite;

using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        #region Update useful data of courses.

        /// <summary>
        /// Changes IsMissing flag to 1 if course is in school.
        /// </summary>
        public static async Task<int> SetMissingToCoursesInSchoolAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Non-archived rows match only if IsArchive is 0 or null; a plain "IsArchive = 0"
            // would skip null rows, because a comparison with null is never true in SQL.
            return await connection.ExecuteAsync(
                "update Courses set IsMissing = 1 " +
                "where InSchool <> 0 and ( IsArchive = 0 or IsArchive is null ) " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsMissing flag to 1 if course is archived and own.
        /// </summary>
        public static async Task<int> SetMissingToArchiveOwnCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Rows whose IsArchive is null do not match "IsArchive <> 0", so they count as
            // non-archived here.
            return await connection.ExecuteAsync(
                "update Courses set IsMissing = 1 " +
                "where IsOwn <> 0 and IsArchive <> 0 " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsMissing flag to 1 if course is archived and in school.
        /// </summary>
        public static async Task<int> SetMissingToArchiveCoursesInSchoolAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Archived school rows are marked separately from non-archived ones, so refreshing one
            // list does not mark courses from the other as missing.
            return await connection.ExecuteAsync(
                "update Courses set IsMissing = 1 " +
                "where InSchool <> 0 and IsArchive <> 0 " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsMissing flag to 1 if course has condition specified with queryTypes.
        /// Parameter IsOwn and InSchool are exclusive, so if both of these flags are specified, ArgumentException exception is thrown.
        /// </summary>
        public static async Task<int> SetMissingToCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var inSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            // Exactly one of IsOwn and InSchool must be set; both or neither throws. IsArchive
            // only chooses between the archived and non-archived query.
            if ((!isOwn && !inSchool) || isOwn && inSchool)
            {
                throw new ArgumentException();
            }

            if (queryTypes.HasFlag(CourseQueryTypes.IsArchive))
            {
                if (isOwn)
                {
                    return await connection.SetMissingToArchiveOwnCoursesAsync(signedInUser);
                }
                else
                {
                    return await connection.SetMissingToArchiveCoursesInSchoolAsync(signedInUser);
                }
            }
            else
            {
                if (isOwn)
                {
                    return await connection.SetMissingToOwnCoursesAsync(signedInUser);
                }
                else
                {
                    return await connection.SetMissingToCoursesInSchoolAsync(signedInUser);
                }
            }
        }

        /// <summary>
        /// Changes IsMissing flag to 0 if it has condition IsMissing with 1.
        /// </summary>
        public static async Task ClearMissingFlagOfCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Run this after the Clear*CoursesAsync calls; resetting the marks first would make
            // those calls match nothing. Rows for other servers or users are never touched.
            await connection.ExecuteAsync(
                "update Courses set IsMissing = 0 " +
                "where IsMissing <> 0 " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsOwn flag to 0 if it has condition IsOwn and IsMissing with 1.
        /// </summary>
        public static async Task<int> ClearOwnCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Only rows still marked missing lose ownership, so the missing marks must be set
            // before this runs and cleared only after it. The archived branch is left to
            // ClearArchiveOwnCoursesAsync.
            return await connection.ExecuteAsync(
                "update Courses set IsOwn = 0 " +
                "where IsOwn <> 0 and IsMissing <> 0 " +
                    "and ( IsArchive = 0 or IsArchive is null ) " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsOwn flag to 0 if it has condition IsOwn and IsMissing with 1 and IsArchive with 1.
        /// </summary>
        public static async Task<int> ClearArchiveOwnCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(
                "update Courses set IsOwn = 0 " +
                "where IsOwn <> 0 and IsMissing <> 0 and IsArchive <> 0 " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes InSchool flag to 0 if it has condition InSchool and IsMissing with 1.
        /// </summary>
        public static async Task<int> ClearCoursesInSchoolAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Like ClearOwnCoursesAsync, this drops school membership only from non-archived rows
            // that are still marked missing.
            return await connection.ExecuteAsync(
                "update Courses set InSchool = 0 " +
                "where InSchool <> 0 and IsMissing <> 0 " +
                    "and ( IsArchive = 0 or IsArchive is null ) " +
                    "and ServerUri = ? and UserSerial = ?",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes InSchool flag to 0 if it has condition InSchool and IsMissing with 1 and IsArchive with 1.
        /// </summary>
        public static async Task<int> ClearArchiveCoursesInSchoolAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.ExecuteAsync(
                "update Courses set InSchool = 0 " +
                "where InSchool <> 0 and IsMissing <> 0 and IsArchive <> 0 " +
                    "and ServerUri = ? and UserSerial = ?" ,
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// Changes IsOwn or InSchool flag to 0 if it has condition IsOwn or InSchool and IsMissing with 1.
        /// Parameter IsOwn and InSchool are exclusive, so if both of these flags are specified, ArgumentException exception is thrown.
        /// </summary>
        public static async Task<int> ClearCoursesAsync(this SQLiteConnection connection, ISignedInUser signedInUser, CourseQueryTypes queryTypes)
        {
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var inSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            // Same rule as SetMissingToCoursesAsync: exactly one of IsOwn and InSchool, otherwise
            // ArgumentException.
            if ((!isOwn && !inSchool) || isOwn && inSchool)
            {
                throw new ArgumentException();
            }

            if (queryTypes.HasFlag(CourseQueryTypes.IsArchive))
            {
                if (isOwn)
                {
                    return await connection.ClearArchiveOwnCoursesAsync(signedInUser);
                }
                else
                {
                    return await connection.ClearArchiveCoursesInSchoolAsync(signedInUser);
                }
            }
            else
            {
                if (isOwn)
                {
                    return await connection.ClearOwnCoursesAsync(signedInUser);
                }
                else
                {
                    return await connection.ClearCoursesInSchoolAsync(signedInUser);
                }
            }
        }

        /// <summary>
        /// Return a list of years of CreatedAt for all archived courses in database.
        /// </summary>
        public static async Task<List<string>> GetDistinctCreatedAt4yAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // CreatedAt holds .NET ticks (100 ns units since 0001-01-01); dividing by 10,000,000
            // gives seconds and subtracting 62135596800 shifts the origin to 1970-01-01, so
            // strftime can read it as 'unixepoch'. For example, 635240160000000000 ticks becomes
            // 63524016000 seconds, then 1388419200, which is the start of 2014 UTC. The year is
            // taken in local time, so a course created near New Year can fall in a different year
            // than its UTC date.
            return (await connection.QueryAsync<LocalStringView>
                (
                " select Value from (\r\n" +
                "select strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') as Value \r\n" +
                "from Courses \r\n" +
                "where CreatedAt <> 0 and (IsOwn <> 0 or InSchool <> 0 ) and IsArchive <> 0 and ServerUri = ? and UserSerial = ?\r\n" +
                "union \r\n" +
                "select '2014' as Value \r\n" +
                "from Courses \r\n" +
                "where (CreatedAt = 0 or CreatedAt is null ) and ( IsOwn <> 0 or InSchool <> 0 ) and IsArchive <> 0 and ServerUri = ? and UserSerial = ?\r\n" +
                ") order by Value desc",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id
                )).Select(entry => entry.Value).ToList();
        }

        #endregion
    }
}
