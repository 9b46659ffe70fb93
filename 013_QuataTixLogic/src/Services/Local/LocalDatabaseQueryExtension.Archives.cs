/*
 * Extension methods on SQLiteConnection read the local cache of courses and return the subjects,
 * user groups or course views that those courses point to, filtered by archive state, ownership
 * and the InSchool flag. The archive queries also select one calendar year, which SQLite computes
 * from each course's CreatedAt tick count in local time, and they add undated courses only when
 * the requested year is '2014'. The subject and group lists are scoped to the signed-in user's
 * server URI and user id, and an EXISTS subquery lists each row once. Course views are built by
 * LocalDatabaseHelper from the where-clause fragments given here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation.Communication;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using SQLite;

namespace QuataTix.Logic.Services.Local
{
    public static partial class LocalDatabaseQueryExtension
    {
        /// <summary>
        /// CreatedAt holds .NET ticks: dividing by 10000000 gives seconds since year 1, and
        /// subtracting 62135596800 turns that into Unix seconds for strftime. For example,
        /// 635241312000000000 becomes 63524131200, then 1388534400, which is 2014-01-01 00:00 UTC.
        /// Because of 'localtime', a device west of UTC reports that course under '2013'.
        /// </summary>
        async public static Task<List<LocalSubject>> ListArchiveOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            // The six arguments fill the six positional ? marks in order, so server URI, user id
            // and year are passed twice, once for each UNION branch. UNION also drops subject ids
            // that both branches return.
            return await connection.QueryAsync<LocalSubject>(
                @"select S.* from Subjects S where exists(
select LocalSubjectId from (
select LocalSubjectId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
union
select LocalSubjectId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
) C where S.LocalId = C.LocalSubjectId ) order by S.Name",
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year,
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year
                       );
        }

        /// <summary>
        /// This is the same query as the own-subjects list, but with IsOwn = 0. A course whose
        /// IsOwn or InSchool is null matches neither list, because comparisons with null are false
        /// in SQL.
        /// </summary>
        async public static Task<List<LocalSubject>> ListArchiveNotOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            return await connection.QueryAsync<LocalSubject>(
                @"select S.* from Subjects S where exists(
select LocalSubjectId from (
select LocalSubjectId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
union
select LocalSubjectId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
) C where S.LocalId = C.LocalSubjectId ) order by S.Name",
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year,
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year
                       );
        }

        /// <summary>
        /// Groups are matched on LocalUserGroupId instead of the subject id, and the results are
        /// sorted by Type first and then by Name.
        /// </summary>
        async public static Task<List<LocalUserGroup>> ListArchiveOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            return await connection.QueryAsync<LocalUserGroup>(
                @"select G.* from UserGroups G where exists(
select LocalUserGroupId from (
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
union
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
) C where G.LocalId = C.LocalUserGroupId ) order by G.Type, G.Name",
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year,
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year
                       );
        }
        /// <summary>
        /// This is the counterpart of the own-groups query, limited to courses with IsOwn = 0.
        /// </summary>
        async public static Task<List<LocalUserGroup>> ListArchiveNotOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            return await connection.QueryAsync<LocalUserGroup>(
                @"select G.* from UserGroups G where exists(
select LocalUserGroupId from (
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
union
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?
) C where G.LocalId = C.LocalUserGroupId ) order by G.Type, G.Name",
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year,
signedInUser.ServerInformation.UriString,
signedInUser.PersonalUser.Id,
year
                       );
        }

        /// <summary>
        /// Unlike the list methods, this filter does not check ServerUri or UserSerial; it only
        /// narrows by subject id, own flag, archive flag, InSchool and year. The fragment keeps the
        /// dated and undated branches joined by UNION, and only subjectId and year are passed along
        /// with it.
        /// </summary>
        async public static Task<List<LocalCourseView>> ListArchiveOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, string year)
        {
            return await LocalDatabaseHelper.ListCoursesBySubjectAsync(connection, 
@"where c.LocalSubjectId = ? and IsOwn <> 0 and IsArchive <> 0 and InSchool <> 0 and c.CreatedAt <> 0 and strftime('%Y', c.CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
UNION
where c.LocalSubjectId = ? and IsOwn <> 0 and IsArchive <> 0 and InSchool <> 0 and (c.CreatedAt = 0 or c.CreatedAt is null ) and '2014' = ?
",
subjectId, year);
        }

        /// <summary>
        /// The same clauses as the own-course fragment are written as a regular string with escaped
        /// line breaks, with IsOwn = 0 instead of IsOwn &lt;&gt; 0.
        /// </summary>
        async public static Task<List<LocalCourseView>> ListArchiveNotOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, string year)
        {
            return await LocalDatabaseHelper.ListCoursesBySubjectAsync(connection,
"where c.LocalSubjectId = ? and IsOwn = 0 and IsArchive <> 0 and InSchool <> 0 and c.CreatedAt <> 0 and strftime('%Y', c.CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\nUNION\r\nwhere c.LocalSubjectId = ? and IsOwn = 0 and IsArchive <> 0 and InSchool <> 0 and (c.CreatedAt = 0 or c.CreatedAt is null ) and '2014' = ?\r\n",
subjectId, year);
        }
        /// <summary>
        /// The fragment uses the aliases c and s and joins them on c.LocalSubjectId = s.LocalId, so
        /// it works only inside a query that defines both aliases.
        /// </summary>
        async public static Task<List<LocalCourseView>> ListArchiveOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
        {
            return await LocalDatabaseHelper.ListCoursesByUserGroupAsync(connection,
@"where c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = ? and IsOwn <> 0 and IsArchive <> 0 and InSchool <> 0 and c.CreatedAt <> 0 and strftime('%Y', c.CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
UNION
where c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = ? and IsOwn <> 0 and IsArchive <> 0 and InSchool <> 0 and (c.CreatedAt = 0 or c.CreatedAt is null ) and '2014' = ?
",
groupId, year);
        }
        /// <summary>
        /// This is the not-own counterpart of the user-group course list, again passing only
        /// groupId and year.
        /// </summary>
        async public static Task<List<LocalCourseView>> ListArchiveNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, string year)
        {
            return await LocalDatabaseHelper.ListCoursesByUserGroupAsync(connection,
@"where c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = ? and IsOwn = 0 and IsArchive <> 0 and InSchool <> 0 and c.CreatedAt <> 0 and strftime('%Y', c.CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?
UNION
where c.LocalSubjectId = s.LocalId and c.LocalUserGroupId = ? and IsOwn = 0 and IsArchive <> 0 and InSchool <> 0 and (c.CreatedAt = 0 or c.CreatedAt is null ) and '2014' = ?
",
groupId, year);
        }

        /// <summary>
        /// Non-archived courses are those with IsArchive of 0 or null, so no year filter is
        /// applied. A group appears if at least one of the user's own, in-school courses points to
        /// it.
        /// </summary>
        async public static Task<List<LocalUserGroup>> ListOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.QueryAsync<LocalUserGroup>(
                @"select * from UserGroups G where exists(
select LocalUserGroupId from (
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and (IsArchive = 0 or IsArchive is null) and IsOwn <> 0 and InSchool <> 0
) C where G.LocalId = C.LocalUserGroupId ) order by G.Type, G.Name",
                signedInUser.ServerInformation.UriString, 
                signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// This mirrors the own-groups query with IsOwn = 0, ordered the same way.
        /// </summary>
        async public static Task<List<LocalUserGroup>> ListNotOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            return await connection.QueryAsync<LocalUserGroup>(
                @"select * from UserGroups G where exists(
select LocalUserGroupId from (
select LocalUserGroupId from Courses 
where ServerUri = ? and UserSerial = ? and (IsArchive = 0 or IsArchive is null) and IsOwn = 0 and InSchool <> 0
) C where G.LocalId = C.LocalUserGroupId ) order by G.Type, G.Name",
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id);
        }



        /// <summary>
        /// The group row is picked by its RemoteId within the user's server and user id. Then every
        /// not-own, in-school, non-archived course in that group is joined to its subject. DISTINCT
        /// collapses subjects that have several such courses in the group.
        /// </summary>
        async public static Task<List<LocalSubject>> ListSubjectsByUserGroupAsync(this SQLiteConnection connection, RemoteUserGroup userGroup, ISignedInUser signedInUser)
        {
            return await connection.QueryAsync<LocalSubject>(
@"select distinct s.*
from UserGroups g, Courses c, Subjects s 
where g.RemoteId = ? and g.ServerUri = ? and g.UserSerial = ? 
and g.LocalId = c.LocalUserGroupId and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) and c.LocalSubjectId = s.LocalId 
order by s.Name", userGroup.GroupId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }
    }
}
