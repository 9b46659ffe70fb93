/*
 * Reads the local copy of subjects, user groups and courses with handwritten SQL, plus a factory
 * for an empty course view. Each public list method takes an isOwn flag and awaits exactly one of
 * two private queries. The owned variant keeps courses with IsOwn nonzero. The other keeps courses
 * with IsOwn = 0 and InSchool nonzero. Active lists drop archived courses, and archive lists keep
 * only archived ones created in a given local year. Course queries join each course to its subject
 * and group rows and select columns under aliases matching LocalCourseView's member names.
 */
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Utility;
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
        /// LocalCourseViewのIDがEmptyGuidのものを作成する。
        /// </summary>
        public static LocalCourseView CreateFreeCourseView()
        {
            // Builds a view with no database access: every id is Guid.Empty or 0, both names are
            // empty strings, IsOwn is true, IsArchive is false and CreatedAt is DateTime.MinValue.
            // Each call returns a new instance.
            return new LocalCourseView
            {
                LocalCourseId = Guid.Empty,
                RemoteCourseId = 0,
                LocalSubjectId = Guid.Empty,
                RemoteSubjectId = 0,
                SubjectName = String.Empty,
                LocalUserGroupId = Guid.Empty,
                RemoteUserGroupId = 0,
                UserGroupName = String.Empty,
                IsOwn = true,
                CreatedAt = DateTime.MinValue,
                IsArchive = false,
            };
        }

        /// <summary>
        /// 指定したCourseIDに対応するコースビューを返す
        /// </summary>
        public static async Task<LocalCourseView> GetCourseViewAsync(this SQLiteConnection connection, Guid courseId)
        {
            // The subquery narrows Courses to the one LocalId first, then the ON clause pairs that
            // course with its Subjects and UserGroups rows. The comma join between Subjects and
            // UserGroups is constrained only by this ON clause, so a course whose subject or group
            // row is missing yields no row. courseId fills the single placeholder.
            return await connection.FindWithQueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId, \r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName, \r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.LocalId = ? ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId",
                new object[] { courseId });
        }

        /// <summary>
        /// 指定したサーバのCourseIdに対応するコースビューを返す
        /// </summary>
        public static async Task<LocalCourseView> GetCourseViewAsync(this SQLiteConnection connection, ISignedInUser signedInUser, long courseId)
        {
            // Same projection as the Guid overload, but the course is found by server URI,
            // signed-in user serial and remote id, bound in that order to the three placeholders.
            // signedInUser, its ServerInformation and its PersonalUser must be non-null. If
            // several local rows share those values, the query has no order by, so which one is
            // taken is not fixed.
            return await connection.FindWithQueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId, \r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.ServerUri = ? and c.UserSerial = ? and c.RemoteId = ? ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId",
                new object[] { signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, courseId });
        }

        /// <summary>
        /// 科目一覧を取得する(OWN)
        /// </summary>
        private static async Task<List<LocalSubject>> ListOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Subjects of this user on this server that have at least one active owned course.
            // IsOwn <> 0 excludes both 0 and null, while a null IsArchive counts as not archived.
            // EXISTS keeps a subject with several matching courses to one row, and results are
            // sorted by Name.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S " +
                "where S.ServerUri = ? and S.UserSerial = ? and exists( " +
                "select * from Courses C " +
                "where C.LocalSubjectId = S.LocalId " +
                "and C.ServerUri = S.ServerUri and C.UserSerial = S.UserSerial " +
                "and C.IsOwn <> 0 " +
                "and ( C.IsArchive = 0 or C.IsArchive is null) ) " +
                "order by S.Name",
                new object[] { signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id });
        }

        /// <summary>
        /// 科目一覧を取得する(NOT OWN)
        /// </summary>
        private static async Task<List<LocalSubject>> ListNotOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Mirror of the owned query for received courses: IsOwn must equal 0 and InSchool must
            // be nonzero. A course with a null IsOwn or a null InSchool therefore appears in
            // neither list.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S " +
                "where S.ServerUri = ? and S.UserSerial = ? and exists( " +
                "select * from Courses C " +
                "where C.LocalSubjectId = S.LocalId " +
                "and C.ServerUri = S.ServerUri and C.UserSerial = S.UserSerial " +
                "and C.IsOwn = 0 and C.InSchool <> 0 " +
                "and ( C.IsArchive = 0 or C.IsArchive is null) ) " +
                "order by S.Name",
                new object[] { signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id });

        }
        /// <summary>
        /// 科目一覧を取得する(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalSubject>> ListSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn)
        {
            // Only the query picked by isOwn runs. Both return subjects ordered by Name.
            return isOwn ? await connection.ListOwnSubjectsAsync(signedInUser) : await connection.ListNotOwnSubjectsAsync(signedInUser);
        }


        /// <summary>
        /// アーカイブされたゼミのみ表示する(OWN)
        /// </summary>
        private static async Task<List<LocalSubject>> ListArchiveOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            // Subjects with an archived owned course created in the given year. CreatedAt is read
            // as .NET ticks: dividing by 10,000,000 gives seconds since year 1, and subtracting
            // 62135596800 gives Unix seconds. strftime then formats those seconds as a local
            // four-digit year. For example, 635556672000000000 ticks become 1420070400 Unix
            // seconds, which is 2015-01-01 UTC; west of UTC the local year is 2014. Undated
            // courses, with CreatedAt 0 or null, fail the first branch and match only when year is
            // '2014'.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S where exists(\r\n" +
                "select LocalSubjectId from (\r\n" +
                "select LocalSubjectId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                "union\r\n" +
                "select LocalSubjectId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
                ") C where S.LocalId = C.LocalSubjectId ) order by S.Name",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id, 
                    year, 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year });
        }


        /// <summary>
        /// アーカイブされたゼミで他者から受け取ったもののみ表示する(NOT OWN)
        /// </summary>
        private static async Task<List<LocalSubject>> ListArchiveNotOwnSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            // Same two-branch year filter as the owned archive query, with IsOwn = 0 and InSchool
            // nonzero instead. Parameters bind by position: URI, user serial and year for the
            // dated branch, then the same three again for the undated branch. Year is compared as
            // text, so it must be a four-digit string. The outer Subjects row is matched only by
            // LocalId; server and user filtering applies to Courses alone.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S where exists(\r\n" +
                "select LocalSubjectId from (\r\n" +
                "select LocalSubjectId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                "union\r\n" +
                "select LocalSubjectId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
                ") C where S.LocalId = C.LocalSubjectId ) order by S.Name",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year, 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year });
        }

        /// <summary>
        /// アーカイブされたゼミのみ表示する(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalSubject>> ListArchiveSubjectsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year, bool isOwn)
        {
            // Dispatches to one archive query by isOwn. year is passed unchanged and bound to both
            // year placeholders of that query.
            return isOwn ?
                await connection.ListArchiveOwnSubjectsAsync(signedInUser, year) : await connection.ListArchiveNotOwnSubjectsAsync(signedInUser, year);
        }


        /// <summary>
        /// ユーザーグループ一覧を取得する(OWN)
        /// </summary>
        private static async Task<List<LocalUserGroup>> ListOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Groups of this user and server with at least one active owned course. The course
            // must match the group's LocalId, ServerUri and UserSerial. EXISTS keeps one row per
            // group, sorted by Name.
            return await connection.QueryAsync<LocalUserGroup>(
                "select G.* from UserGroups G " +
                "where G.ServerUri = ? and G.UserSerial = ? " +
                "and exists( select * from Courses C where " +
                "C.LocalUserGroupId = G.LocalId and C.ServerUri = G.ServerUri and C.UserSerial = G.UserSerial " +
                "and C.IsOwn <> 0 " +
                "and ( C.IsArchive = 0 or C.IsArchive is null) ) " +
                "order by G.Name ",
                new object[] { signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id });
        }

        /// <summary>
        /// ユーザーグループ一覧を取得する(NOT OWN)
        /// </summary>
        private static async Task<List<LocalUserGroup>> ListNotOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser)
        {
            // Counterpart for received courses: IsOwn = 0 and InSchool nonzero, with a null
            // IsArchive treated as active.
            return await connection.QueryAsync<LocalUserGroup>(
                "select G.* from UserGroups G " +
                "where G.ServerUri = ? and G.UserSerial = ? " +
                "and exists( select * from Courses C where " +
                "C.LocalUserGroupId = G.LocalId and C.ServerUri = G.ServerUri and C.UserSerial = G.UserSerial " +
                "and C.IsOwn = 0 and C.InSchool <> 0 " +
                "and ( C.IsArchive = 0 or C.IsArchive is null) ) " +
                "order by G.Name",
                new object[] { signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id });
        }
        /// <summary>
        /// ユーザーグループ一覧を取得する(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, bool isOwn)
        {
            // Awaits only the group query chosen by isOwn.
            return isOwn ?
                await connection.ListOwnUserGroupsAsync(signedInUser) : await connection.ListNotOwnUserGroupsAsync(signedInUser);
        }

        /// <summary>
        /// アーカイブされたユーザーグループのみ表示する(OWN)
        /// </summary>
        private static async Task<List<LocalUserGroup>> ListArchiveOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            // User groups with an archived owned course from the given local year, or with an
            // undated archived owned course when year is '2014'. The UNION of the two
            // LocalUserGroupId sets feeds an EXISTS, so a group appears once however many courses
            // match. Results are sorted by Name.
            return await connection.QueryAsync<LocalUserGroup>(
                "select G.* from UserGroups G where exists(\r\n" +
                "select LocalUserGroupId from (\r\n" +
                "select LocalUserGroupId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                "union\r\n" +
                "select LocalUserGroupId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
                ") C where G.LocalId = C.LocalUserGroupId ) order by G.Name",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year, 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year });
        }

        /// <summary>
        /// アーカイブされたユーザーグループのみ表示する(NOT OWN)
        /// </summary>
        private static async Task<List<LocalUserGroup>> ListArchiveNotOwnUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year)
        {
            // Received-course version of the archived group list. The tick-to-year conversion and
            // the undated '2014' branch work as in the subject archive queries, and URI, serial
            // and year are each bound twice.
            return await connection.QueryAsync<LocalUserGroup>(
                "select G.* from UserGroups G where exists(\r\n" +
                "select LocalUserGroupId from (\r\n" +
                "select LocalUserGroupId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                "union\r\n" +
                "select LocalUserGroupId from Courses \r\n" +
                "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
                ") C where G.LocalId = C.LocalUserGroupId ) order by G.Name",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year, 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    year });
        }

        /// <summary>
        /// アーカイブされたユーザーグループのみ表示する(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalUserGroup>> ListArchiveUserGroupsAsync(this SQLiteConnection connection, ISignedInUser signedInUser, string year, bool isOwn)
        {
            // Chooses the archived group query by isOwn.
            return isOwn ?
                await connection.ListArchiveOwnUserGroupsAsync(signedInUser, year) :
                await connection.ListArchiveNotOwnUserGroupsAsync(signedInUser, year);
        }



        /// <summary>
        /// 指定した科目に紐づくコース一覧(OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId)
        {
            // Active owned courses of one subject, one row per course with subject and group
            // names, sorted by group name. The filter uses only LocalSubjectId, so server and user
            // scope come from the subject id itself. A course whose group row is missing is
            // dropped by the join.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId,\r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.LocalSubjectId = ? and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId\r\n" +
                " order by g.Name",
                new object[] { subjectId });
        }

        /// <summary>
        /// 指定した科目に紐づくコース一覧(NOT OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListNotOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId)
        {
            // Same projection for received courses of the subject: IsOwn = 0, InSchool nonzero,
            // and IsArchive 0 or null.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId,\r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.LocalSubjectId = ? and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId\r\n" +
                " order by g.Name",
                new object[] { subjectId });
        }

        /// <summary>
        /// 指定した科目に紐づくコース一覧(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalCourseView>> ListCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, bool isOwn)
        {
            // Runs one of the two subject course queries according to isOwn.
            return isOwn ?
                await connection.ListOwnCoursesBySubjectAsync(subjectId) : await connection.ListNotOwnCoursesBySubjectAsync(subjectId);
        }

        /// <summary>
        /// 指定した科目に紐づくアーカイブされたコース一覧のみ表示する(OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListArchiveOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, string year)
        {
            // Archived owned courses of a subject in the given local year. The inner UNION merges
            // two sets: courses with a nonzero CreatedAt whose converted year equals year, and
            // undated courses that match only when year is '2014'. No row can satisfy both
            // branches, so the union just combines them. Parameters are subjectId, year,
            // subjectId, year in placeholder order.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId,\r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join ( " +
                    "select * from (\r\n" +
                    "select * from Courses where \r\n" +
                    "LocalSubjectId = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                    "union \r\n" +
                    "select * from Courses where \r\n" +
                    "LocalSubjectId = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\r\n" +
                    ")) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId\r\n" +
                 " order by g.Name",
                new object[] { subjectId, year, subjectId, year });
        }

        /// <summary>
        /// 指定した科目に紐づくアーカイブされたコース一覧のみ表示する(NOT OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListArchiveNotOwnCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, string year)
        {
            // Received-course variant of the archived subject course list, adding IsOwn = 0 and
            // InSchool nonzero to both branches. Results are sorted by group name.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId,\r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join ( " +
                    "select * from (\r\n" +
                    "select * from Courses where \r\n" +
                    "LocalSubjectId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\r\n" +
                    "union \r\n" +
                    "select * from Courses where \r\n" +
                    "LocalSubjectId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ? \r\n" +
                    ") ) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId\r\n" +
                " order by g.Name",
                new object[] { subjectId, year, subjectId, year });
        }

        /// <summary>
        /// 指定した科目に紐づくアーカイブされたコース一覧(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalCourseView>> ListArchiveCoursesBySubjectAsync(this SQLiteConnection connection, Guid subjectId, string year, bool isOwn)
        {
            // Selects the archived subject course query by isOwn.
            return isOwn ?
                await connection.ListArchiveOwnCoursesBySubjectAsync(subjectId, year) : await connection.ListArchiveNotOwnCoursesBySubjectAsync(subjectId, year);
        }

        /// <summary>
        /// 指定したユーザグループに紐づくコース一覧(OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId)
        {
            // Active owned courses in one user group, filtered only by LocalUserGroupId. Rows are
            // sorted by subject name, because every row shares the same group.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId, \r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive \r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.LocalUserGroupId = ? and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId \r\n" +
                " order by s.Name", new object[] { groupId } );
        }

        /// <summary>
        /// 指定したユーザグループに紐づくコース一覧(NOT OWN)
        /// </summary>
        private static async Task<List<LocalCourseView>> ListNotOwnCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId)
        {
            // Received courses in the group, requiring IsOwn = 0 and InSchool nonzero. A null
            // IsArchive counts as active.
            return await connection.QueryAsync<LocalCourseView>(
                "select \r\n" +
                " s.LocalId as LocalSubjectId, \r\n" +
                " s.RemoteId as RemoteSubjectId, \r\n" +
                " s.Name as SubjectName, \r\n" +
                " cv.LocalId as LocalCourseId, \r\n" +
                " cv.RemoteId as RemoteCourseId, \r\n" +
                " g.LocalId as LocalUserGroupId, \r\n" +
                " g.RemoteId as RemoteUserGroupId, \r\n" +
                " g.Name as UserGroupName,\r\n" +
                " cv.IsOwn as IsOwn,\r\n" +
                " cv.CreatedAt as CreatedAt,\r\n" +
                " cv.IsArchive as IsArchive\r\n" +
                " from Subjects s, UserGroups g \r\n" +
                " inner join \r\n" +
                " ( select * from Courses c where c.LocalUserGroupId = ? and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv \r\n" +
                " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId \r\n" +
                " order by s.Name", new object[] { groupId });
        }

        /// <summary>
        /// 指定したユーザグループに紐づくコース一覧(OWN/NOT OWN)
        /// </summary>
        public static async Task<List<LocalCourseView>> ListCoursesByUserGroupAsync(this SQLiteConnection connection, Guid groupId, bool isOwn)
        {
            // Dispatches to one group course query by isOwn.
            return isOwn ?
                await connection.ListOwnCoursesByUserGroupAsync(groupId) :
                await connection.ListNotOwnCoursesByUserGroupAsync(groupId);
        }

        /// <summary>
        /// 指定したユーザグループに紐づくまだコースに登録していない科目一覧(NOT OWN)
        /// </summary>
        public static async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser, RemoteUserGroup userGroup)
        {
            // Subjects of the signed-in user that have a received in-school course in the given
            // remote group. Subjects are filtered by the user's server URI string, while Courses
            // are filtered by userGroup.ServerUri via ToString, so both must produce the same text
            // to match. The group's remote Id is converted by Utility.StringToGuid and compared
            // with LocalUserGroupId. Archived courses are not excluded, and rows are sorted by
            // Name.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S where S.ServerUri = ? and S.UserSerial = ? and exists(\r\n" +
                "select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.LocalSubjectId = S.LocalId and C.LocalUserGroupId = ? and C.IsOwn = 0 and C.InSchool <> 0)order by S.Name",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id, 
                    userGroup.ServerUri.ToString(), 
                    signedInUser.PersonalUser.Id,
                    Utility.StringToGuid(userGroup.Id.ToString()) });
        }

        /// <summary>
        /// 指定した科目名に一致する科目と紐づくコースが指定したユーザグループに存在するかどうか(NOT OWN)
        /// </summary>
        public static async Task<Boolean> ExistsOwnSubjectsBySubjectNameInUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser, String subjectName, RemoteUserGroup userGroup)
        {
            // True when at least one subject has exactly subjectName, RemoteDeletedAt = 0, and a
            // received in-school course in the group. A null RemoteDeletedAt fails the test.
            // Unless the column declares another collation, SQLite's = compares text
            // case-sensitively. All matching rows are loaded and then counted, rather than
            // stopping at the first.
            return (
                await connection.QueryAsync<LocalSubject>(
                    "select S.* from Subjects S where S.ServerUri = ? and S.UserSerial = ? and  \r\n" +
                    "S.RemoteDeletedAt = 0 and S.Name = \r\n" +
                     "?\r\n" +
                     "and exists(\r\n" +
                     "select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.LocalSubjectId = S.LocalId \r\n" +
                     "and C.LocalUserGroupId = ? and C.IsOwn = 0 and C.InSchool <> 0)",
                     new object[] { 
                         signedInUser.ServerInformation.UriString, 
                         signedInUser.PersonalUser.Id,
                         subjectName, 
                         userGroup.ServerUri.ToString(),
                         signedInUser.PersonalUser.Id,
                         Utility.StringToGuid(userGroup.Id.ToString()) })).Count > 0 ? true : false;
        }

        /// <summary>
        /// 指定した科目名を含み、指定したユーザグループにコースが存在する科目一覧(NOT OWN)
        /// </summary>
        public static async Task<List<LocalSubject>> ListNotOwnSubjectsBySubjectNameInUserGroupAsync(this SQLiteConnection connection, ISignedInUser signedInUser, String subjectName, RemoteUserGroup userGroup)
        {
            // Works like the exists check but matches substrings: subjectName is wrapped in %, so
            // "math" matches "Applied mathematics". SQLite's LIKE ignores ASCII case by default,
            // and any % or _ inside subjectName act as wildcards. There is no order by, so row
            // order is not fixed.
            return await connection.QueryAsync<LocalSubject>(
                "select S.* from Subjects S where S.ServerUri = ? and S.UserSerial = ? and S.RemoteDeletedAt = 0 and S.Name Like ? and \r\n" +
                "exists(\r\n" +
                "select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.LocalSubjectId = S.LocalId \r\n" +
                "and C.LocalUserGroupId = ? and C.IsOwn = 0 and C.InSchool <> 0)",
                new object[] { 
                    signedInUser.ServerInformation.UriString, 
                    signedInUser.PersonalUser.Id,
                    "%" + subjectName + "%", 
                    userGroup.ServerUri.ToString(),
                    signedInUser.PersonalUser.Id,
                    Utility.StringToGuid(userGroup.Id.ToString()) });
        }
    }
}
