/*
 * Reads the local SQLite store of subjects, user groups and courses with raw SQL through extension
 * methods on SQLite.SQLiteConnection, mapping rows into LocalSubject, LocalUserGroup and
 * LocalCourseView objects. Most public list methods take an isOwn flag and pick one query of a
 * private pair. The own query needs IsOwn nonzero, and the not-own query needs IsOwn zero and
 * InSchool nonzero. The chosen rows come back as a List. Active lists count a course as current
 * when IsArchive is 0 or null, while archive lists need IsArchive nonzero and match a year string
 * against the course's CreatedAt. User-scoped queries filter Courses by ServerUri and UserSerial
 * from ISignedInUser, and every argument binds positionally to a "?" placeholder, so argument
 * order must follow placeholder order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Local
{
    /// <summary>
    /// <see cref="SQLite.SQLiteConnection"/>に対する拡張メソッド群を提供します。
    /// </summary>
    public static partial class LocalDatabaseQueryExtension
    {
        #region CourseView検索系メソッド
        /// <summary>
        /// 未登録の<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>を新規作成します。このオブジェクトは<see cref="QuataTix.Services.Local.LocalDatabaseQueryExtension.GetCourseViewAsync(SQLite.SQLiteConnection, QuataTix.Models.Remote.ISignedInUser, long)"/>で利用します。
        /// </summary>
        /// <returns>未登録の<see cref="QuataTix.Models.Local.Views.LocalCourseView"/></returns>
        public static QuataTix.Models.Local.Views.LocalCourseView CreateFreeCourseView()
        {
            // Builds a view in memory without touching the database. Every local id is Guid.Empty,
            // every remote id is 0, both names are empty strings, CreatedAt is DateTime.MinValue,
            // IsOwn is true and IsArchive is false. Each call returns a new instance, so one
            // caller's changes never reach another caller's object.
            return new QuataTix.Models.Local.Views.LocalCourseView()
            {
                LocalCourseId = Guid.Empty,
                RemoteCourseId = 0,
                LocalSubjectId = Guid.Empty,
                RemoteSubjectId = 0,
                SubjectName = "",
                LocalUserGroupId = Guid.Empty,
                RemoteUserGroupId = 0,
                UserGroupName = "",
                IsOwn = true,
                CreatedAt = DateTime.MinValue,
                IsArchive = false
            };
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報で初期化された<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="courseId">取得する<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報の<see cref="Guid"/></param>
        /// <returns>指定した<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報で初期化された<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        public static async Task<QuataTix.Models.Local.Views.LocalCourseView> GetCourseViewAsync(this SQLite.SQLiteConnection connection, Guid courseId)
        {
            // The derived table cv keeps only the Courses row whose LocalId equals courseId. That
            // row is then joined to its Subjects row through LocalSubjectId and to its UserGroups
            // row through LocalUserGroupId. The aliases rename columns to the LocalCourseView
            // property names so the mapper can fill them. Both joins are inner, so a course whose
            // subject or group row is absent yields no row at all. No ServerUri or UserSerial
            // filter appears, so the Guid alone selects the course.
            var result = await connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
              "select  s.LocalId as LocalSubjectId," +
                    " s.RemoteId as RemoteSubjectId," +
                    " s.Name as SubjectName," +
                    " cv.LocalId as LocalCourseId," +
                    " cv.RemoteId as RemoteCourseId," +
                    " g.LocalId as LocalUserGroupId," +
                    " g.RemoteId as RemoteUserGroupId," +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                " from Subjects s, UserGroups g" +
                    " inner join ( select * from Courses c where c.LocalId = ? ) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId", courseId);

            // FirstOrDefault gives null when the query returns nothing, for example for an unknown
            // courseId or a course lacking its subject or group row, so callers must handle null.
            // If several rows came back only the first is kept, and with no order by that choice
            // is not fixed.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報で初期化された<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="courseId">取得する<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報のリモート識別子</param>
        /// <returns>指定した<see cref="QuataTix.Models.Local.Entities.LocalCourse"/>情報で初期化された<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        public static async Task<QuataTix.Models.Local.Views.LocalCourseView> GetCourseViewAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, long courseId)
        {
            // This uses the same projection as the Guid overload, but the course is found by its
            // remote identity. Three placeholders are bound in order to the server UriString, the
            // personal user's Id and courseId, and matched against ServerUri, UserSerial and
            // RemoteId. The scoping keeps a row with the same RemoteId stored under another server
            // or user from matching. signedInUser, ServerInformation and PersonalUser are
            // dereferenced before the query starts, so a null anywhere in that chain throws here
            // rather than in SQLite.
            var result = await connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
              "select  s.LocalId as LocalSubjectId," +
                    " s.RemoteId as RemoteSubjectId," +
                    " s.Name as SubjectName," +
                    " cv.LocalId as LocalCourseId," +
                    " cv.RemoteId as RemoteCourseId," +
                    " g.LocalId as LocalUserGroupId," +
                    " g.RemoteId as RemoteUserGroupId," +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                " from Subjects s, UserGroups g" +
                    " inner join ( select * from Courses c where c.ServerUri = ? and c.UserSerial = ? and c.RemoteId = ? ) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, courseId);

            // Returns null when no local course carries this remote id for this server and user,
            // or when its subject or group row is missing. Duplicates resolve to whichever row
            // SQLite yields first.
            return result.FirstOrDefault();
        }

        #endregion

        #region Subject検索系メソッド

        /// <summary>
        /// 指定したユーザの自コースを持つ現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListOwnSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser)
        {
            // Keeps subjects of this server and user that have at least one own, active course.
            // The exists subquery needs a Courses row pointing at the subject with the same
            // ServerUri and UserSerial, IsOwn nonzero and IsArchive 0 or null. Because exists is
            // used instead of a join, a subject with three such courses still appears once. A
            // course whose IsOwn is null fails IsOwn <> 0 here and also fails IsOwn = 0 in the
            // not-own query, so it counts in neither list. Rows are sorted by subject name.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                "select S.* " +
                    "from Subjects S " +
                    "where " +
                        "S.ServerUri = ? and " +
                        "S.UserSerial = ? and " +
                        "exists( " +
                            "select * " +
                            "from Courses C " +
                            "where C.LocalSubjectId = S.LocalId " +
                            "and C.ServerUri = S.ServerUri " +
                            "and C.UserSerial = S.UserSerial " +
                            "and C.IsOwn <> 0 " +
                            "and ( C.IsArchive = 0 or C.IsArchive is null) " +
                        ") " +
                    "order by S.Name"
                , signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// 指定したユーザの他コースを持つ現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListNotOwnSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser)
        {
            // Mirrors the own query, but requires IsOwn = 0 plus InSchool <> 0. A not-own course
            // whose InSchool is 0 or null therefore never makes its subject appear. A subject with
            // both own and not-own active courses is returned by both queries, since each only
            // tests for the existence of its own kind of course.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                "select S.* " +
                    "from Subjects S " +
                    "where " +
                        "S.ServerUri = ? and " +
                        "S.UserSerial = ? and " +
                        "exists( " +
                            "select * " +
                            "from Courses C " +
                            "where C.LocalSubjectId = S.LocalId " +
                            "and C.ServerUri = S.ServerUri " +
                            "and C.UserSerial = S.UserSerial " +
                            "and C.IsOwn = 0 " +
                            "and C.InSchool <> 0 " +
                            "and ( C.IsArchive = 0 or C.IsArchive is null) " +
                        ") " +
                    "order by S.Name"
                , signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// <see cref="QuataTix.Models.Remote.RemoteCourse"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="isOwn"></param>true: 自コースから得られる<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧, false: 他コースから得られる<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, bool isOwn)
        {
            // The variable is typed as IEnumerable so either private query's list can be assigned
            // to it. isOwn picks exactly one query, and the other is never sent to the database.
            IEnumerable<QuataTix.Models.Local.Entities.LocalSubject> result;
            if (isOwn)
            {
                result = await connection.ListOwnSubjectsAsync(signedInUser);
            }
            else
            {
                result = await connection.ListNotOwnSubjectsAsync(signedInUser);
            }
            // ToList builds a new List from the awaited rows. A query that matches nothing gives
            // an empty list, not null.
            return result.ToList();
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した自コースに含まれるコースの最大年度</param>
        /// <returns>現在で無効になっている<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListArchiveOwnSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year)
        {
            // The union has two branches, and its six placeholders bind as uri, id, year, uri, id,
            // year. The first branch takes archived own courses with a nonzero CreatedAt. It
            // divides CreatedAt by 10,000,000, subtracts 62135596800, and lets strftime read the
            // result under 'unixepoch' and 'localtime' to get a four-digit year. For example,
            // 635,000,000,000,000,000 becomes 63,500,000,000, then 1,364,403,200, which formats as
            // '2013'. The second branch takes archived own courses whose CreatedAt is 0 or null,
            // and admits them only when year is exactly '2014'.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                "select S.* " +
                    "from Subjects S " +
                    "where exists(" +
                        "select LocalSubjectId from (" +
                            "select LocalSubjectId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?" +
                            "union " +
                            "select LocalSubjectId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?" +
                        ") C where S.LocalId = C.LocalSubjectId " +
                    ") order by S.Name", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year);
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した他コースに含まれるコースの最大年度</param>
        /// <returns>現在で無効になっている<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        private static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListArchiveNotOwnSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year)
        {
            // Uses the same two-branch union as the own archive query, with IsOwn = 0 and InSchool
            // <> 0 in both branches and the same uri, id, year, uri, id, year binding order.
            // Subjects itself is not filtered by server or user; only the Courses rows reached
            // through LocalSubjectId are. year must be a four-digit string, because it is compared
            // as text with strftime('%Y'), so '13' never matches.
            return await connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                "select S.* " +
                    "from Subjects S " +
                    "where exists(" +
                        "select LocalSubjectId from (" +
                            "select LocalSubjectId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?" +
                            "union " +
                            "select LocalSubjectId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?" +
                        ") C where S.LocalId = C.LocalSubjectId " +
                    ") order by S.Name", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year);
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した自コースまたは他コースに含まれるコースの最大年度</param>
        /// <param name="isOwn">true: 自コースの最大年度, false: 他コースの最大年度</param>
        /// <returns></returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListArchiveSubjectsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year, bool isOwn)
        {
            // isOwn only chooses between the own and not-own archive queries. The same year string
            // is passed to either one unchanged.
            IEnumerable<QuataTix.Models.Local.Entities.LocalSubject> result;
            if (isOwn)
            {
                result = await connection.ListArchiveOwnSubjectsAsync(signedInUser, year);
            }
            else
            {
                result = await connection.ListArchiveNotOwnSubjectsAsync(signedInUser, year);
            }
            // Copies the chosen query's rows, which are already ordered by subject name, into a
            // new List. An empty match gives an empty list.
            return result.ToList();
        }
        #endregion

        #region UserGroup検索系メソッド

        /// <summary>
        /// 指定したユーザの自コースを持つ現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListOwnUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser)
        {
            // Uses the same shape as the own subject query, with UserGroups instead of Subjects. A
            // group is kept when some Courses row points at it through LocalUserGroupId with this
            // server and user, IsOwn nonzero and IsArchive 0 or null. Because exists is used, a
            // group with many such courses appears once. Results are ordered by group name.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalUserGroup>(
                "select G.* " +
                    "from UserGroups G " +
                    "where G.ServerUri = ? and G.UserSerial = ? and exists( " +
                        "select * " +
                        "from Courses C " +
                        "where C.LocalUserGroupId = G.LocalId " +
                        "and C.ServerUri = G.ServerUri " +
                        "and C.UserSerial = G.UserSerial " +
                        "and C.IsOwn <> 0 " +
                        "and ( C.IsArchive = 0 or C.IsArchive is null) " +
                    ") order by G.Name ", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// 指定したユーザの他コースを持つ現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListNotOwnUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser)
        {
            // The not-own counterpart requires IsOwn = 0 and InSchool <> 0 on at least one active
            // course of the group. A group holding both kinds of course appears in both this list
            // and the own list.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalUserGroup>(
                "select G.* " +
                    "from UserGroups G " +
                    "where G.ServerUri = ? and G.UserSerial = ? and exists( " +
                        "select * " +
                        "from Courses C " +
                        "where C.LocalUserGroupId = G.LocalId " +
                        "and C.ServerUri = G.ServerUri " +
                        "and C.UserSerial = G.UserSerial " +
                        "and C.IsOwn = 0 " +
                        "and C.InSchool <> 0 " +
                        "and ( C.IsArchive = 0 or C.IsArchive is null) " +
                    ") order by G.Name ", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// <see cref="QuataTix.Models.Remote.RemoteCourse"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="isOwn"></param>true: 自コースから得られる<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧, false: 他コースから得られる<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, bool isOwn)
        {
            // Only the query matching isOwn runs. Both return groups already sorted by G.Name, and
            // the sort is preserved below.
            IEnumerable<QuataTix.Models.Local.Entities.LocalUserGroup> result;
            if (isOwn)
            {
                result = await connection.ListOwnUserGroupsAsync(signedInUser);
            }
            else
            {
                result = await connection.ListNotOwnUserGroupsAsync(signedInUser);
            }
            // ToList gives the caller its own List; no rows yields an empty list.
            return result.ToList();
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した自コースに含まれるコースの最大年度</param>
        /// <returns>現在で無効になっている<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListArchiveOwnUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year)
        {
            // This is the user-group form of the own archive union, keyed on LocalUserGroupId. The
            // six placeholders bind uri, id, year, uri, id, year. Courses with a nonzero CreatedAt
            // match when the local-time year from the strftime arithmetic equals year. Courses
            // with CreatedAt 0 or null match only when year is '2014'. Because of 'localtime', a
            // course created near the turn of a year can fall in a different year depending on the
            // device's time zone.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalUserGroup>(
                "select G.* " +
                    "from UserGroups G " +
                    "where exists(" +
                        "select LocalUserGroupId from (" +
                            "select LocalUserGroupId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?" +
                            "union " +
                            "select LocalUserGroupId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?" +
                        ") C where G.LocalId = C.LocalUserGroupId " +
                    ") order by G.Name", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year);
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した他コースに含まれるコースの最大年度</param>
        /// <returns>現在で無効になっている<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListArchiveNotOwnUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year)
        {
            // Same union as the own archive group query, with IsOwn = 0 and InSchool <> 0 in both
            // branches and the same six-argument binding order. The union's two branches cannot
            // both hold for one course, because one needs CreatedAt nonzero and the other needs it
            // 0 or null.
            return connection.QueryAsync<QuataTix.Models.Local.Entities.LocalUserGroup>(
                "select G.* " +
                    "from UserGroups G " +
                    "where exists(" +
                        "select LocalUserGroupId from (" +
                            "select LocalUserGroupId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?" +
                            "union " +
                            "select LocalUserGroupId from Courses " +
                            "where ServerUri = ? and UserSerial = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?" +
                        ") C where G.LocalId = C.LocalUserGroupId " +
                    ") order by G.Name", signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, year);
        }

        /// <summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="year">ログイン時に取得した自コースまたは他コースに含まれるコースの最大年度</param>
        /// <param name="isOwn">true: 自コースの最大年度, false: 他コースの最大年度</param>
        /// <returns></returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalUserGroup>> ListArchiveUserGroupsAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string year, bool isOwn)
        {
            // Dispatches to the own or not-own archive group query with the same year. No check is
            // made on year's format here.
            IEnumerable<QuataTix.Models.Local.Entities.LocalUserGroup> result;
            if (isOwn)
            {
                result = await connection.ListArchiveOwnUserGroupsAsync(signedInUser, year);
            }
            else
            {
                result = await connection.ListArchiveNotOwnUserGroupsAsync(signedInUser, year);
            }
            // Returns the ordered groups as a new List, empty when nothing matched.
            return result.ToList();
        }
        #endregion

        #region Course検索系メソッド

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListOwnCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId)
        {
            // cv keeps courses with LocalSubjectId equal to subjectId, IsOwn nonzero and IsArchive
            // 0 or null. Each is then joined to Subjects and UserGroups to fill the view, giving
            // one row per course, ordered by group name. No ServerUri or UserSerial filter
            // appears, so the subject's local id alone decides. A course whose group row is
            // missing is dropped by the inner join.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId," +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                        " ( select * from Courses c where c.LocalSubjectId = ? and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv " +
                    " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId" +
                    " order by g.Name", subjectId);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListNotOwnCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId)
        {
            // The same join as the own variant, but cv requires IsOwn = 0 and InSchool <> 0. Every
            // returned view therefore has IsOwn false, and rows are ordered by group name.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId," +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                        " ( select * from Courses c where c.LocalSubjectId = ? and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv " +
                    " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId" +
                    " order by g.Name", subjectId);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <param name="isOwn"></param>true: 自コースから得られる<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧, false: 他コースから得られる<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId, bool isOwn)
        {
            // isOwn selects which of the two subject-keyed course queries is sent. Only that one
            // is awaited.
            IEnumerable<QuataTix.Models.Local.Views.LocalCourseView> result;
            if (isOwn)
            {
                result = await connection.ListOwnCoursesBySubjectAsync(subjectId);
            }
            else
            {
                result = await connection.ListNotOwnCoursesBySubjectAsync(subjectId);
            }

            // The rows are returned as a new List in the query's group-name order, and an unknown
            // subjectId yields an empty list.
            return result.ToList();
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <returns>現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListArchiveOwnCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId, string year)
        {
            // cv is the union of archived own courses for this subject, split on CreatedAt like
            // the archive subject queries. A nonzero CreatedAt is converted and compared by
            // local-time year, and a CreatedAt of 0 or null matches only when year is '2014'.
            // Placeholders bind subjectId, year, subjectId, year. The embedded newline characters
            // are only whitespace to SQLite.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId,\n" +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                        "( select * from (" +
                            "select * from Courses where " +
                            "LocalSubjectId = ? and IsArchive <> 0 and IsOwn <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\n" +
                            "union " +
                            "select * from Courses where " +
                            "LocalSubjectId = ? and IsArchive <> 0 and IsOwn <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ?\n" +
                        ")) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId" +
                    " order by g.Name", subjectId, year, subjectId, year);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <returns>現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListArchiveNotOwnCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId, string year)
        {
            // The not-own form of the archive course union adds IsOwn = 0 and InSchool <> 0 to
            // both branches, and binds subjectId, year, subjectId, year in that order. Each row is
            // a full course joined to its subject and group, sorted by group name.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId,\n" +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive" +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                        "( select * from (" +
                            "select * from Courses where " +
                            "LocalSubjectId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and CreatedAt <> 0 and strftime('%Y', CreatedAt / 10000000 - 62135596800, 'unixepoch', 'localtime') = ?\n" +
                            "union " +
                            "select * from Courses where " +
                            "LocalSubjectId = ? and IsArchive <> 0 and IsOwn = 0 and InSchool <> 0 and (CreatedAt = 0 or CreatedAt is null ) and '2014' = ? \n" +
                        ")) cv on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId" +
                    " order by g.Name", subjectId, year, subjectId, year);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報から得られる現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="subjectId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>情報の簡易識別子</param>
        /// <returns>現在で無効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListArchiveCoursesBySubjectAsync(this SQLite.SQLiteConnection connection, Guid subjectId, string year, bool isOwn)
        {
            // isOwn chooses the own or not-own archive course query for this subject and year.
            // Only the chosen query runs.
            IEnumerable<QuataTix.Models.Local.Views.LocalCourseView> result;
            if (isOwn)
            {
                result = await connection.ListArchiveOwnCoursesBySubjectAsync(subjectId, year);
            }
            else
            {
                result = await connection.ListArchiveNotOwnCoursesBySubjectAsync(subjectId, year);
            }

            // Materialises the archived course views into a new List, empty when no course fits
            // the year.
            return result.ToList();
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="groupId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報の簡易識別子</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListOwnCoursesByUserGroupAsync(this SQLite.SQLiteConnection connection, Guid groupId)
        {
            // cv keeps courses of the given group with IsOwn nonzero and IsArchive 0 or null,
            // joined to their subject and group. Unlike the subject-keyed variants, rows are
            // ordered by subject name. The group's local Guid alone scopes the query.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId, " +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive " +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                    " ( select * from Courses c where c.LocalUserGroupId = ? and c.IsOwn <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv " +
                    " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId " +
                    " order by s.Name", groupId);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="groupId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報の簡易識別子</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        private static Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListNotOwnCoursesByUserGroupAsync(this SQLite.SQLiteConnection connection, Guid groupId)
        {
            // The not-own counterpart adds IsOwn = 0 and InSchool <> 0 inside cv, with the same
            // joins and subject-name ordering.
            return connection.QueryAsync<QuataTix.Models.Local.Views.LocalCourseView>(
                "select " +
                    " s.LocalId as LocalSubjectId, " +
                    " s.RemoteId as RemoteSubjectId, " +
                    " s.Name as SubjectName, " +
                    " cv.LocalId as LocalCourseId, " +
                    " cv.RemoteId as RemoteCourseId, " +
                    " g.LocalId as LocalUserGroupId, " +
                    " g.RemoteId as RemoteUserGroupId, " +
                    " g.Name as UserGroupName," +
                    " cv.IsOwn as IsOwn," +
                    " cv.CreatedAt as CreatedAt," +
                    " cv.IsArchive as IsArchive " +
                    " from Subjects s, UserGroups g " +
                    " inner join " +
                    " ( select * from Courses c where c.LocalUserGroupId = ? and c.IsOwn = 0 and c.InSchool <> 0 and (c.IsArchive = 0 or c.IsArchive is null) ) cv " +
                    " on cv.LocalSubjectId = s.LocalId and cv.LocalUserGroupId = g.LocalId " +
                    " order by s.Name", groupId);
        }

        /// <summary>
        /// 指定した<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報から得られる現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="groupId">クエリを発行する<see cref="QuataTix.Models.Local.Entities.LocalUserGroup"/>情報の簡易識別子</param>
        /// <param name="isOwn"></param>true: 自コースから得られる<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧, false: 他コースから得られる<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Views.LocalCourseView"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Views.LocalCourseView>> ListCoursesByUserGroupAsync(this SQLite.SQLiteConnection connection, Guid groupId, bool isOwn)
        {
            // Picks exactly one of the two group-keyed course queries from isOwn.
            IEnumerable<QuataTix.Models.Local.Views.LocalCourseView> result;
            if (isOwn)
            {
                result = await connection.ListOwnCoursesByUserGroupAsync(groupId);
            }
            else
            {
                result = await connection.ListNotOwnCoursesByUserGroupAsync(groupId);
            }
            // A new List of the chosen rows is returned; an unknown groupId gives an empty list.
            return result.ToList();
        }
        #endregion

        #region not in metod
        /// <summary>
        /// 引数で指定したユーザグループ内で自コースとして設定していない、他コースに含まれる現在で有効な科目一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="userGroup">取得対象のユーザグループ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, QuataTix.Models.Remote.RemoteUserGroup userGroup)
        {
            // This query acts as an anti-join. Cn holds this server and user's active not-own
            // courses in the group, and Co holds active own courses in the same group.
            // Left-joining Co on subject and keeping rows where Co.LocalSubjectId is null leaves
            // subjects that have a not-own course in the group but no own one there. For example,
            // with not-own Math and Art and an own Math in the group, only Art remains. This query
            // has no InSchool condition. The six placeholders bind uri, id, GroupId, then uri, id,
            // GroupId.
            var courses = await connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                  "select S.*" +
                      " from Subjects S" +
                      " inner join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn = 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Cn" +
                      " on Cn.LocalSubjectId = S.LocalId" +
                      " left outer join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Co" +
                      " on Co.LocalSubjectId = S.LocalId" +
                      " where Co.LocalSubjectId is null" +
                      " order by S.Name",
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId);

            // Copies the subject rows, ordered by name, into a new List.
            return courses.ToList();
        }

        /// <summary>
        /// 引数で指定した科目名の自コースが引数で指定したユーザグループ内に存在するかを取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="subjectName">対象の科目名</param>
        /// <param name="userGroup">取得対象のユーザグループ情報</param>
        /// <returns>該当する科目が存在するかどうかのタスク</returns>
        public static async Task<bool> ExistsOwnSubjectsBySubjectNameInUserGroupAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string subjectName, QuataTix.Models.Remote.RemoteUserGroup userGroup)
        {
            // Placeholders bind in this order: uri, id and userGroup.GroupId for the Cn subquery,
            // the same three for Co, and subjectName last for S.Name. Adding or removing a
            // condition means keeping this argument list in step.
            var courses = await connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                  "select S.*" +
                      " from Subjects S" +
                      " inner join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Cn" +
                      " on Cn.LocalSubjectId = S.LocalId" +
                      " left outer join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Co" +
                      " on Co.LocalSubjectId = S.LocalId" +
                      " where Co.LocalSubjectId is null and S.Name = ?" +
                      " order by S.Name",
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  subjectName);

            // Any returns true as soon as at least one row exists, and the rows themselves are
            // discarded.
            return courses.Any();
        }

        /// <summary>
        /// 引数で指定した科目名を引数で指定したユーザグループ内で設定していない、他コースに含まれる現在で有効な科目一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="subjectName">対象の科目名</param>
        /// <param name="userGroup">取得対象のユーザグループ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListNotOwnSubjectsBySubjectNameInUserGroupAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string subjectName, QuataTix.Models.Remote.RemoteUserGroup userGroup)
        {
            // Uses the same anti-join as ListNotOwnSubjectsByUserGroupAsync, narrowed to S.Name =
            // subjectName. A subject is returned when the group has an active not-own course for
            // it and no active own course for it. For example, with not-own Math in the group and
            // subjectName 'Math', Math is returned. An own active Math course in the same group
            // makes the result empty. Seven placeholders bind uri, id, GroupId, uri, id, GroupId,
            // subjectName.
            var courses = await connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                  "select S.*" +
                      " from Subjects S" +
                      " inner join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn = 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Cn" +
                      " on Cn.LocalSubjectId = S.LocalId" +
                      " left outer join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Co" +
                      " on Co.LocalSubjectId = S.LocalId" +
                      " where Co.LocalSubjectId is null and S.Name = ?" +
                      " order by S.Name",
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  subjectName);

            // The matching subjects come back as a new List. No match yields an empty list.
            return courses.ToList();
        }

        /// <summary>
        /// 引数で指定した科目名を引数で指定したユーザグループ以外で設定している、自コースに含まれる現在で有効な科目一覧を取得するクエリを内部で実行し、結果を<see cref="System.Threading.Tasks.Task"/>で返します。
        /// </summary>
        /// <param name="connection">処理を発行する<see cref="SQLite.SQLiteConnection"/></param>
        /// <param name="signedInUser">クエリを発行するユーザ情報</param>
        /// <param name="subjectName">対象の科目名</param>
        /// <param name="userGroup">取得対象のユーザグループ情報</param>
        /// <returns>現在で有効な<see cref="QuataTix.Models.Local.Entities.LocalSubject"/>一覧のタスク</returns>
        public static async Task<List<QuataTix.Models.Local.Entities.LocalSubject>> ListOwnSubjectsBySubjectNameInNotUserGroupAsync(this SQLite.SQLiteConnection connection, QuataTix.Models.Remote.ISignedInUser signedInUser, string subjectName, QuataTix.Models.Remote.RemoteUserGroup userGroup)
        {
            // Cn's filter uses LocalUserGroupId <> GroupId, so it looks at own active courses
            // outside the given group, while Co is joined on courses inside it. Placeholders bind
            // uri, id and GroupId for Cn, the same three for Co, and subjectName last. The
            // argument list has to follow that order when the SQL changes.
            var courses = await connection.QueryAsync<QuataTix.Models.Local.Entities.LocalSubject>(
                  "select S.*" +
                      " from Subjects S" +
                      " inner join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId <> ? and not exists(select * from Courses C2 where C.LocalSubjectId = C2.LocalSubjectId and C.LocalUserGroupId = C2.LocalUserGroupId)) Cn" +
                      " on Cn.LocalSubjectId = S.LocalId" +
                      " left outer join (select * from Courses C where C.ServerUri = ? and C.UserSerial = ? and C.IsOwn <> 0 and (C.IsArchive = 0 or C.IsArchive is null) and C.LocalUserGroupId = ?) Co" +
                      " on Co.LocalSubjectId = S.LocalId" +
                      " where S.Name = ?" +
                      " order by S.Name",
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, userGroup.GroupId,
                  subjectName);

            // The query's rows are returned as a new List ordered by subject name.
            return courses.ToList();
        }
        #endregion
    }
}
