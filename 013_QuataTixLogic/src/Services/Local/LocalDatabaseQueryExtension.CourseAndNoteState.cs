/*
 * Extends a SQLite connection with queries over locally stored subjects, courses, archived
 * courses, notes and assets, most of them limited to the signed-in user's server URI and user
 * serial. Course handling sets or clears an IsMissing flag through paired private helpers that
 * share identical where-clauses, and a CourseQueryTypes selector decides which of them run. The
 * archive helpers read Courses.IsMissing, so each dispatcher updates Courses before
 * ArchiveCourses. Notes carry access time, conflict and version state, plus an upload reservation
 * made of ForceUploadRequestAt and UploadDelayUntil. Renaming or reserving creates a reservation,
 * delaying moves it later, peeking finds due notes, and cancelling or committing releases it; a
 * commit only applies while the reservation time still matches. Most statements bind values
 * positionally to ? marks, so parameter order must follow the order of the marks.
 */
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QuataTix.Common;
using QuataTix.Logic.Models.Notification;
using QuataTix.Logic.Models.PortalApi.Response;
using QuataTix.Logic.Models.Remote.Response;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.User;

namespace QuataTix.Logic.Services.Local
{
    /// <summary>
    /// SQLiteデータベース用クエリ拡張
    /// </summary>
    public static partial class LocalDatabaseQueryExtension
    {
        #region " Subject 操作 "

        #region " 授業科目情報取得系 "

        /// <summary>
        /// ユーザーのグループに存在しない授業科目一覧を取得する
        /// ※教務システムから取得した授業科目等を編集した授業資料で、
        ///   DravoNiaScholaで作成した授業科目は含まれない
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="subjectName"></param>
        /// <param name="userGroup"></param>
        /// <returns></returns>
        public static async Task<List<LocalSubject>> ListOwnSubjectsBySubjectNameInNotUserGroupAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            string subjectName,
            RemoteUserGroup userGroup)
        {
            // A blank or whitespace-only name, or a null group, yields an empty list without
            // reading the database.
            if (string.IsNullOrWhiteSpace(subjectName) || userGroup == null)
            {
                return new List<LocalSubject>();
            }

            // Candidate subjects must match the signed-in user's server URI and user serial
            // exactly, be undeleted, and carry exactly this SubjectName; the name is compared by
            // equality, not by pattern.
            var subjects = await connection.QueryAsync<LocalSubject>("select * from Subjects where ServerUri = ? and UserSerial = ? and IsDeleted = 0 and SubjectName = ?",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, subjectName);

            List<LocalCourseScheduledStudyGroup> groups;

            // Without a preference group, every scheduled study group row is loaded, with no
            // filter on server or user. With one, only rows whose GroupId is the preferred group
            // or the passed group are read.
            if (signedInUser.UserPreferenceGroup == null)
            {
                groups = await connection.Table<LocalCourseScheduledStudyGroup>().ToListAsync();
            }
            else
            {
                // The SQLite library translates this LINQ expression into a where clause, so the
                // group filter runs in the database rather than in memory.
                var groupsQuery = from x in connection.Table<LocalCourseScheduledStudyGroup>()
                                  where x.GroupId == signedInUser.UserPreferenceGroup.PreferredGroupId
                                        ||
                                        x.GroupId == userGroup.GroupId
                                  select x;

                groups = await groupsQuery.ToListAsync();
            }

            // The last filter runs in memory. A subject is kept only when isMatchAnyStudyGroups
            // accepts it against the loaded groups with isUser set to false. An empty groups list
            // is still passed through to that helper.
            return subjects
                .Where(subject => isMatchAnyStudyGroups(subject, groups, isUser: false)) 
                .ToList();
        }

        /// <summary>
        /// 指定された授業科目を含んでいるユーザーのグループ（クラス）一覧を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(
            this SQLiteConnection connection,
            LocalSubject subject)
        {
            // A null subject returns an empty list.
            if (subject == null)
            {
                return new List<LocalUserGroup>();
            }

            // Groups are reached through CourseScheduledStudyGroups rows that match the subject on
            // all four of SubjectName, GroupName, WeekDay and Number. Unlike the overload that
            // takes an id, neither table is filtered by server URI or user serial here, so
            // matching rows stored for any user are included.
            return await connection.QueryAsync<LocalUserGroup>("select * from UserGroups where GroupId in (select GroupId from CourseScheduledStudyGroups where SubjectName = ? and GroupName = ? and WeekDay = ? and Number = ?)",
                subject.SubjectName, subject.GroupName, subject.WeekDay, subject.Number);
        }

        /// <summary>
        /// 指定されたユーザーとサーバーのユーザーに対し、指定授業科目を含むグループ（クラス）一覧を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="subjectId"></param>
        /// <returns></returns>
        public static async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            long subjectId)
        {
            // Here the link is Subject_Id alone, while the outer UserGroups rows are limited to
            // the signed-in user's server URI and user serial. An id with no schedule rows gives
            // an empty list.
            return await connection.QueryAsync<LocalUserGroup>("select * from UserGroups where ServerUri = ? and UserSerial = ? and GroupId in (select GroupId from CourseScheduledStudyGroups where Subject_Id = ?)",
                signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id, subjectId);
        }

        #endregion

        #region " Archive Course 情報取得系 "

        /// <summary>
        /// 年度指定でユーザーグループに設置されている授業を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="groupId"></param>
        /// <param name="year"></param>
        /// <param name="isOwn"></param>
        /// <returns></returns>
        public static async Task<List<LocalCourseView>> ListArchiveCoursesByUserGroupAsync(
            this SQLiteConnection connection,
            Guid groupId,
            string year,
            Boolean isOwn)
        {
            // isOwn picks which of two archive listings runs. Both get the same group id and year
            // string, and the result is returned unchanged.
            if(isOwn == true)
            {
                return await connection.ListArchiveOwnCoursesByUserGroupAsync(groupId, year);
            }
            return await connection.ListArchiveNotOwnCoursesByUserGroupAsync(groupId, year);
        }

        #endregion

        #region " Missing 設定系 "
        
        /// <summary>
        /// Sets IsMissing = 1 on Courses rows chosen by two subqueries joined with OR, and returns
        /// the changed-row count. The first subquery picks courses whose schedule rows belong to
        /// this server and user, were created by this user, and have SchemaType Course. The second
        /// picks courses created by someone else whose schedule values appear among this user's
        /// own. ClearOwnCoursesAsync uses the same where-clause word for word.
        /// </summary>
        private static async Task<int> SetMissingToOwnCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // ローカルに保管されている授業科目の情報 > 本人が作成した授業科目または別教員が作成した同じ授業科目
            var whereOwnSubjectQuery = @"select
                                            Course_Id
                                         from
                                            CourseScheduledStudyGroups
                                         where
                                            ServerUri = ? and
                                            UserSerial = ? and 
                                            CreaterUserUri = ? and 
                                            SchemaType = ?";

            // SubjectName, GroupName, WeekDay and Number are each tested against their own
            // distinct set, taken from schedule rows the user created in groups listed in
            // UserGroups for this server and user. The four columns are checked separately, not as
            // one combined tuple.
            var whereDifferentOwnerSubjectQuery = @"select
                                                        Course_Id
                                                    from
                                                        CourseScheduledStudyGroups
                                                    where
	                                                    ServerUri = ? and
	                                                    UserSerial = ? and
	                                                    CreaterUserUri <> ? and 
                                                      SchemaType = ? and
	                                                    SubjectName in(
		                                                    select distinct SubjectName from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )
	                                                    and GroupName in(
		                                                    select distinct GroupName from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )
	                                                    and WeekDay in(
		                                                    select distinct WeekDay from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                )
	                                                    )
	                                                    and Number in(
		                                                    select distinct Number from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )";

            // Both subqueries return Course_Id values. A course matched by either one is updated,
            // and a course matched by both is still updated once.
            var whereClause = $"Id in ({whereOwnSubjectQuery}) or Id in ({whereDifferentOwnerSubjectQuery})";
            // Parameters bind to the ? marks in text order. There are 4 for the own subquery, 4
            // for the head of the second, and 3 for each of its 4 nested selects, 20 in total.
            // Adding or reordering a condition means changing this list to match.
            var whereParameters = new List<object>();

            // Own subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Different owner subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Each pass supplies the creator URI, server URI and user serial for one nested
            // select, in the order SubjectName, GroupName, WeekDay, Number. The three values are
            // the same on every pass.
            for (var i = 0; i < 4; i++)
            {
                whereParameters.Add(signedInUser.PersonalUser.UriString);
                whereParameters.Add(signedInUser.ServerInformation.UriString);
                whereParameters.Add(signedInUser.PersonalUser.Id);
            }

            // SQLite counts every row the update selects, so rows that were already flagged still
            // add to the returned count.
            var rows = await connection.ExecuteAsync(
                "update Courses set IsMissing = 1 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        private static async Task<int> SetMissingToCoursesInSchoolAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            var whereClause = $"CreaterUserUri <> ? and Id in(select Course_Id from CourseScheduledStudyGroups where SearchText like ?)"; // ユーザー, 学校

            var whereParameters = new List<object>();
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            // SQLite's LIKE ignores ASCII letter case by default, so a domain stored with
            // different capitalisation still matches.
            whereParameters.Add($"%@{signedInUser.ServerInformation.DomainName}%");

            var rows = await connection.ExecuteAsync(
                "update Courses set IsMissing = 1 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Uses the same own-course subquery as SetMissingToOwnCoursesAsync, but updates
        /// ArchiveCourses, and its second branch is narrower. That branch takes Course_Id values
        /// from Courses rows that are already flagged IsMissing = 1 and undeleted, are scheduled
        /// for this server and user under SchemaType UserGroup, and are not themselves of
        /// SchemaType Course. Because it reads Courses.IsMissing, its result depends on whether the
        /// Courses helpers ran first.
        /// </summary>
        private static async Task<int> SetMissingToArchiveOwnCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // ローカルに保管されている授業科目の情報 > 本人が作成した授業科目または別教員が作成した同じ授業科目
            var whereOwnSubjectQuery = @"select
                                            Course_Id
                                         from
                                            CourseScheduledStudyGroups
                                         where
                                            ServerUri = ? and
                                            UserSerial = ? and 
                                            CreaterUserUri = ? and 
                                            SchemaType = ?";

            // The unqualified IsMissing, IsDeleted and final SchemaType in this subquery refer to
            // Courses. The inner SchemaType = ? refers to CourseScheduledStudyGroups.
            var whereDifferentOwnerSubjectQuery = @" select
		                                                    Course_Id
	                                                    from
		                                                    Courses
	                                                    where
	                                                    IsMissing = 1
	                                                    and IsDeleted = 0
	                                                    and Id in (
		                                                    select
			                                                    Course_Id
		                                                    from
			                                                    CourseScheduledStudyGroups
		                                                    where
			                                                    ServerUri = ? and UserSerial = ? and SchemaType = ?
	                                                    )
	                                                    and SchemaType <> ?";                                            

            var whereClause = $"Id in ({whereOwnSubjectQuery}) or Id in ({whereDifferentOwnerSubjectQuery})";
            // Eight values go to eight ? marks, in this order: the four own-course values, then
            // server URI and user serial, SchemaTypes.UserGroup for the schedule filter, and
            // SchemaTypes.Course for the exclusion.
            var whereParameters = new List<object>();

            // Own subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Different owner subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(SchemaTypes.UserGroup);
            whereParameters.Add(SchemaTypes.Course);

            // Only ArchiveCourses is written here, so the count reflects archive rows alone.
            var rows = await connection.ExecuteAsync(
                "update ArchiveCourses set IsMissing = 1 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        private static async Task<int> SetMissingToArchiveCoursesInSchoolAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            var whereClause = $"CreaterUserUri <> ? and Id in (select Course_Id from CourseScheduledStudyGroups where SearchText like ?) and IsArchived = 0"; // ユーザー, 学校

            var whereParameters = new List<object>();
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add($"%@{signedInUser.ServerInformation.DomainName}%");

            var rows = await connection.ExecuteAsync(
                "update ArchiveCourses set IsMissing = 1 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Course と ArchveCourse を対象に本人の未所属Courseに IsMissing を設定する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="queryTypes"></param>
        /// <returns></returns>
        public static async Task<int> SetMissingToCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            CourseQueryTypes queryTypes)
        {
            // A null selector, or one where HasAny reports nothing, returns 0 without running any
            // statement.
            if (queryTypes == null || queryTypes.HasAny() == false)
            {
                return 0;
            }

            // Counts from Courses and ArchiveCourses are added together, so the total is not a
            // count of distinct courses.
            var rows = 0;

            // Courseはログイン中ユーザーに依存する
            if (queryTypes.Owner)
            {
                // Order matters here. Owner and School update Courses before ArchiveOwner runs,
                // and the archive own helper's second branch reads Courses.IsMissing = 1. A call
                // that selects them together therefore sees the flags set moments earlier.
                rows += await connection.SetMissingToOwnCoursesAsync(signedInUser);
            }

            if (queryTypes.School)
            {
                rows += await connection.SetMissingToCoursesInSchoolAsync(signedInUser);
            }

            if (queryTypes.ArchiveOwner)
            {
                rows += await connection.SetMissingToArchiveOwnCoursesAsync(signedInUser);
            }

            if (queryTypes.ArchiveSchool)
            {
                rows += await connection.SetMissingToArchiveCoursesInSchoolAsync(signedInUser);
            }

            return rows;
        }

        /// <summary>
        /// Courseの未所属Courseの IsMissing を解消する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task ClearCourseMissingAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // The count from ClearCoursesAsync is discarded. The flags that
            // CourseQueryTypes.Course turns on decide which of the four clearing helpers run.
            await connection.ClearCoursesAsync(signedInUser, CourseQueryTypes.Course);
        }

        #endregion

        #region " Missing Clear系 "

        /// <summary>
        /// Mirror of SetMissingToOwnCoursesAsync: the same selection and the same 20 positional
        /// parameters, but it writes IsMissing = 0 on Courses. While the underlying rows stay the
        /// same, a set followed by a clear touches the same rows.
        /// </summary>
        private static async Task<int> ClearOwnCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // ローカルに保管されている授業科目の情報 > 本人が作成した授業科目または別教員が作成した同じ授業科目
            var whereOwnSubjectQuery = @"select
                                            Course_Id
                                         from
                                            CourseScheduledStudyGroups
                                         where
                                            ServerUri = ? and
                                            UserSerial = ? and 
                                            CreaterUserUri = ? and 
                                            SchemaType = ?";

            var whereDifferentOwnerSubjectQuery = @"select
                                                        Course_Id
                                                    from
                                                        CourseScheduledStudyGroups
                                                    where
	                                                    ServerUri = ? and
	                                                    UserSerial = ? and
	                                                    CreaterUserUri <> ? and 
                                                      SchemaType = ? and
	                                                    SubjectName in(
		                                                    select distinct SubjectName from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )
	                                                    and GroupName in(
		                                                    select distinct GroupName from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )
	                                                    and WeekDay in(
		                                                    select distinct WeekDay from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                )
	                                                    )
	                                                    and Number in(
		                                                    select distinct Number from CourseScheduledStudyGroups where CreaterUserUri = ? and GroupId in(
			                                                    select GroupId from UserGroups where ServerUri = ? and UserSerial = ?
			                                                    )
	                                                    )";

            var whereClause = $"Id in ({whereOwnSubjectQuery}) or Id in ({whereDifferentOwnerSubjectQuery})";
            var whereParameters = new List<object>();

            // Own subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Different owner subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // The same three values go to each nested select as in the setting helper: creator
            // URI, server URI, user serial, four times.
            for (var i = 0; i < 4; i++) 
            {
                whereParameters.Add(signedInUser.PersonalUser.UriString);
                whereParameters.Add(signedInUser.ServerInformation.UriString);
                whereParameters.Add(signedInUser.PersonalUser.Id); 
            }

            // Matching rows already at IsMissing = 0 still count toward the result, because SQLite
            // counts every row the update selects.
            var rows = await connection.ExecuteAsync(
                "update Courses set IsMissing = 0 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Clears IsMissing on other creators' Courses rows whose schedule SearchText contains '@'
        /// plus the server domain. It uses the same pattern and parameters as
        /// SetMissingToCoursesInSchoolAsync.
        /// </summary>
        private static async Task<int> ClearCoursesInSchoolAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            var whereClause = $"CreaterUserUri <> ? and Id in(select Course_Id from CourseScheduledStudyGroups where SearchText like ?)"; // ユーザー, 学校

            var whereParameters = new List<object>();
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add($"%@{signedInUser.ServerInformation.DomainName}%");

            var rows = await connection.ExecuteAsync(
                "update Courses set IsMissing = 0 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Clears IsMissing on ArchiveCourses using the same selection as
        /// SetMissingToArchiveOwnCoursesAsync. Its second branch still requires Courses.IsMissing =
        /// 1. When ClearCoursesAsync has just reset Courses through the Owner or School helpers,
        /// archive rows reached only through that branch no longer match.
        /// </summary>
        private static async Task<int> ClearArchiveOwnCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // ローカルに保管されている授業科目の情報 > 本人が作成した授業科目または別教員が作成した同じ授業科目
            var whereOwnSubjectQuery = @"select
                                            Course_Id
                                         from
                                            CourseScheduledStudyGroups
                                         where
                                            ServerUri = ? and
                                            UserSerial = ? and 
                                            CreaterUserUri = ? and 
                                            SchemaType = ?";

            // This subquery text matches the one in the setting helper. Changing one without the
            // other makes set and clear select different rows.
            var whereDifferentOwnerSubjectQuery = @" select
		                                                    Course_Id
	                                                    from
		                                                    Courses
	                                                    where
	                                                    IsMissing = 1
	                                                    and IsDeleted = 0
	                                                    and Id in (
		                                                    select
			                                                    Course_Id
		                                                    from
			                                                    CourseScheduledStudyGroups
		                                                    where
			                                                    ServerUri = ? and UserSerial = ? and SchemaType = ?
	                                                    )
	                                                    and SchemaType <> ?";

            var whereClause = $"Id in ({whereOwnSubjectQuery}) or Id in ({whereDifferentOwnerSubjectQuery})";
            var whereParameters = new List<object>();

            // Own subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Different owner subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(SchemaTypes.UserGroup);
            whereParameters.Add(SchemaTypes.Course);

            var rows = await connection.ExecuteAsync(
                "update ArchiveCourses set IsMissing = 0 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Clears IsMissing on ArchiveCourses rows of other creators in the same domain that are
        /// not yet archived (IsArchived = 0), the same rows the matching setter flags.
        /// </summary>
        private static async Task<int> ClearArchiveCoursesInSchoolAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            var whereClause = $"CreaterUserUri <> ? and Id in (select Course_Id from CourseScheduledStudyGroups where SearchText like ?) and IsArchived = 0"; // ユーザー, 学校

            var whereParameters = new List<object>();
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add($"%@{signedInUser.ServerInformation.DomainName}%");

            var rows = await connection.ExecuteAsync(
                "update ArchiveCourses set IsMissing = 0 where " + whereClause,
                whereParameters.ToArray());

            return rows;
        }

        /// <summary>
        /// Course と ArchiveCourse に未所属Courseに IsMissing を解消する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="queryTypes"></param>
        /// <returns></returns>
        public static async Task<int> ClearCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            CourseQueryTypes queryTypes)
        {
            // A null or empty selector returns 0 and writes nothing.
            if (queryTypes == null || queryTypes.HasAny() == false)
            {
                return 0;
            }

            var rows = 0;

            // Courseはログイン中ユーザーに依存する
            if (queryTypes.Owner)
            {
                // The order follows SetMissingToCoursesAsync: Courses first, then ArchiveCourses.
                // The archive own helper therefore evaluates Courses.IsMissing after these earlier
                // steps have reset it.
                rows += await connection.ClearOwnCoursesAsync(signedInUser);
            }

            if (queryTypes.School)
            {
                rows += await connection.ClearCoursesInSchoolAsync(signedInUser);
            }

            if (queryTypes.ArchiveOwner)
            {
                rows += await connection.ClearArchiveOwnCoursesAsync(signedInUser);
            }

            if (queryTypes.ArchiveSchool)
            {
                rows += await connection.ClearArchiveCoursesInSchoolAsync(signedInUser);
            }

            // Changed rows from both tables are summed, as in SetMissingToCoursesAsync.
            return rows;
        }

        #endregion

        #region " Archive Course 削除系 "

        /// <summary>
        /// Courseのアーカイブがある年度を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task<List<string>> ListArchiveCourseCreationYearsAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // strftime shifts CreatedAt forward nine hours and formats it as year-month-day text,
            // and substr keeps the first four characters, the year. A CreatedAt less than nine
            // hours before the end of a year therefore counts under the next year. distinct
            // removes repeats, and the four-digit years sort as text, newest first.
            var sqlQuery = @"
select
	distinct(substr(strftime('%Y-%m-%d', CreatedAt, '+9 hours'), 1, 4)) as Year
from
	ArchiveCourses
where
	ServerUri = ?
	and UserSerial = ?
	and SchemaType = ?
	and IsDeleted = 0
	and IsArchived = 1
order by
	Year desc
";

            // Three values go to the three ? marks: server URI, user serial, SchemaTypes.Course.
            // Only archived (IsArchived = 1), undeleted rows count.
            var parameters = new object[]
            {
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
                SchemaTypes.Course
            };

            // Each row's single column becomes a string, and with no qualifying rows the list is
            // empty. A null CreatedAt makes strftime return null, which appears as a null entry.
            var query = await connection.QueryScalarsAsync<string>(sqlQuery, parameters);

            return query;
        }

        /// <summary>
        /// アーカイブされている未所属Courseを削除する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task<Boolean> DeleteUnknownCoursesAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser
            )
        {
            // ローカルに保管されている授業科目の情報 > 本人が作成した授業科目または別教員が作成した同じ授業科目
            var whereOwnSubjectQuery = @"select
                                            Course_Id
                                         from
                                            CourseScheduledStudyGroups
                                         where
                                            ServerUri = ? and
                                            UserSerial = ? and 
                                            CreaterUserUri = ? and 
                                            SchemaType = ?";

            // This is the same second-branch selection as in SetMissingToArchiveOwnCoursesAsync.
            // It takes Courses rows already flagged missing, undeleted, scheduled for this user
            // under SchemaTypes.UserGroup, and not of SchemaType Course, so the Courses flags must
            // be set beforehand to have any effect.
            var whereDifferentOwnerSubjectQuery = @" select
		                                                    Course_Id
	                                                    from
		                                                    Courses
	                                                    where
	                                                    IsMissing = 1
	                                                    and IsDeleted = 0
	                                                    and Id in (
		                                                    select
			                                                    Course_Id
		                                                    from
			                                                    CourseScheduledStudyGroups
		                                                    where
			                                                    ServerUri = ? and UserSerial = ? and SchemaType = ?
	                                                    )
	                                                    and SchemaType <> ?";

            // The parentheses around the OR matter: SQL binds AND tighter than OR, so without them
            // IsDeleted = 0 would restrict only the second branch. The check keeps already-deleted
            // archive rows out of the count, so the result is true only when some row actually
            // changes from 0 to 1.
            var whereClause = $"(Id in ({whereOwnSubjectQuery}) or Id in ({whereDifferentOwnerSubjectQuery})) and IsDeleted = 0";
            var whereParameters = new List<object>();

            // Own subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(signedInUser.PersonalUser.UriString);
            whereParameters.Add(SchemaTypes.Course);

            // Different owner subqueries
            whereParameters.Add(signedInUser.ServerInformation.UriString);
            whereParameters.Add(signedInUser.PersonalUser.Id);
            whereParameters.Add(SchemaTypes.UserGroup);
            whereParameters.Add(SchemaTypes.Course);

            // The deletion is logical. Rows stay in ArchiveCourses with IsDeleted = 1, and the
            // year listing and other IsDeleted = 0 filters then skip them.
            var rows = await connection.ExecuteAsync(
                "update ArchiveCourses set IsDeleted = 1 where " + whereClause,
                whereParameters.ToArray());

            // Returns true when at least one archive row was marked deleted, and false when
            // nothing matched.
            return rows > 0;
        }

        #endregion

        #endregion

        #region " Note 操作 "

        /// <summary>
        /// 指定授業が持つノート一覧を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public static Task<List<LocalNote>> ListNotesInCourseAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            Guid courseId)
        {
            // Order is quoted because ORDER is an SQL keyword. Notes must belong to the course and
            // to this server and user, and be neither deleted nor missing; higher Order values
            // come first.
            return connection.QueryAsync<LocalNote>("select * from Notes where LocalCourseId = ? and ServerUri = ? and UserSerial = ? and IsDeleted = 0 and IsMissing = 0 order by \"Order\" desc",
                courseId, signedInUser.ServerInformation.UriString, signedInUser.PersonalUser.Id);
        }

        /// <summary>
        /// ノートのビュー情報を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task<LocalNoteView> GetNoteViewAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // FindAsync looks the note up by primary key and gives null when no row has that key.
            var note = await connection.FindAsync<LocalNote>(noteId);
            
            if (note == null)
            {
                return null;
            }

            // An asset is read only when AssetId is set. An AssetId that points to no row also
            // leaves the asset null.
            var asset = note.AssetId == null ? null : await connection.FindAsync<LocalAsset>(note.AssetId);

            // The course is not read from the database here. A LocalCourse is built from the
            // note's LocalCourseId with no signed-in user, whereas GetCourseNoteViewAsync loads
            // the stored course row.
            return new LocalNoteView(note, asset, new LocalCourse(note.LocalCourseId, signedInUser: null));
        }

        /// <summary>
        /// ノートの授業情報込みのビュー情報を取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task<LocalCourseNoteView> GetCourseNoteViewAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // Note, asset and course are each loaded by primary key. A missing note ends the call
            // with null; a missing asset or course only leaves that part of the view null.
            var note = await connection.FindAsync<LocalNote>(noteId);

            if (note == null)
            {
                return null;
            }

            var asset = note.AssetId == null ? null : await connection.FindAsync<LocalAsset>(note.AssetId);
            // course is null either when the note has no LocalCourseId or when no stored
            // LocalCourse has that key.
            var course = note.LocalCourseId == null ? null : await connection.FindAsync<LocalCourse>(note.LocalCourseId);

            return new LocalCourseNoteView(note, asset, course);
        }

        #endregion

        #region " Asset 操作 "

        /// <summary>
        /// ローカルユリから添付ファイルを検索する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="localUri"></param>
        /// <returns></returns>
        public static async Task<LocalAsset> FindAssetFromLocalUriAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            string localUri)
        {
            // When several assets share a LocalUri, they are sorted by Order ascending and the
            // lowest is taken. Deleted assets are skipped, and LocalUri must match exactly.
            var selectAsset = @"
select
    *
from
    Assets
where
    ServerUri = ?
    and UserSerial = ?
    and LocalUri = ?
    and IsDeleted = 0
order by
    ""Order"" asc
";

            var parameters = new object[]
            {
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
                localUri,
            };

            var assets = await connection.QueryAsync<LocalAsset>(selectAsset, parameters);
            // Returns null when no asset matches.
            return assets.FirstOrDefault();
        }

        /// <summary>
        /// 添付ファイルの最終利用日時を記録する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public static async Task RecordAssetAccessTimeAsync(
            this SQLiteConnection connection,
            Guid assetId)
        {
            // The stored time is UTC. A LocalId with no row changes nothing and raises no error.
            var updateAsset = "update Assets set LastAccessedAt = ? where LocalId = ?";

            var parameters = new object[]
            {
                DateTime.UtcNow,
                assetId,
            };

            await connection.ExecuteAsync(updateAsset, parameters);
        }

        /// <summary>
        /// 添付ファイルの拡張子を更新する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="assetId"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static async Task UpdateAssetExtensionAndRecordAssetAccessTimeAsync(
            this SQLiteConnection connection,
            Guid assetId,
            string extension)
        {
            // Extension and access time are written in one statement for the row with this
            // LocalId.
            var updateAsset = "update Assets set Extension = ?, LastAccessedAt = ? where LocalId = ?";

            var parameters = new object[]
            {
                extension,
                DateTime.UtcNow,
                assetId,
            };

            await connection.ExecuteAsync(updateAsset, parameters);
        }

        #endregion

        #region " アプリケーション バックグラウンドタスク 操作 "

        /// <summary>
        /// 最終アクセス日時が最も新しいNoteを取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task<LocalNote> FindLastAccessedNoteAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // Picks the note with the latest LastAccessedAt for this server and user. Notes never
            // accessed, flagged missing, or carrying unsent changes (IsModified = 1) are ignored;
            // deleted notes are not filtered out here.
            var selectNote = @"
select
	*
from
    Notes
where
	ServerUri = ?
	and UserSerial = ?
    and LastAccessedAt is not null
    and IsMissing = 0
    and IsModified = 0
order by
    LastAccessedAt desc
limit 1
";

            var selectParameters = new object[]
            {
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
            };

            var query = await connection.QueryAsync<LocalNote>(selectNote, selectParameters);

            // limit 1 leaves at most one row, and the result is null when none qualifies.
            return query.FirstOrDefault();
        }

        #endregion

        #region " Note 状態情報操作 "

        /// <summary>
        /// 指定ノートの最終アクセス日時を記録する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static Task RecordNoteAccessTimeAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // Stamps the current UTC time. The task from ExecuteAsync is returned without
            // awaiting, so the caller awaits the write.
            var updateNote = "update Notes set LastAccessedAt = ? where LocalId = ?";

            var parameters = new object[]
            {
                DateTime.UtcNow,
                noteId,
            };

            return connection.ExecuteAsync(updateNote, parameters);
        }

        /// <summary>
        /// バッジノートとして使うため、ノートのバージョンを指定値にリセットする。
        /// 変更中と衝突の設定も同時にリセットされるため注意。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static Task ResetNoteVersionAsync(
            this SQLiteConnection connection,
            Guid noteId,
            long version)
        {
            // One statement overwrites Version and drops both IsModified and IsConflicted, so a
            // pending local change loses its modified flag. PeekUploadTargetNoteAsync only selects
            // IsModified = 1, so the note is no longer picked for upload afterwards.
            var updateNote = "update Notes set IsModified = 0, IsConflicted = 0, Version = ? where LocalId = ?";

            var parameters = new object[]
            {
                version,
                noteId
            };

            return connection.ExecuteAsync(updateNote, parameters);
        }

        /// <summary>
        /// 指定のノートに衝突を記録する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static Task SetNoteConflictAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // Only IsConflicted is set; IsModified and the upload reservation are left as they
            // are.
            return connection.ExecuteAsync(
                "update Notes set IsConflicted = 1 where LocalId = ?",
                noteId);
        }

        /// <summary>
        /// ノートの変更中と衝突状態をリセットする。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static Task ResetNoteConflictAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // Clears both flags but leaves Version and the upload reservation untouched, which is
            // what separates it from ResetNoteVersionAsync.
            return connection.ExecuteAsync(
                "update Notes set IsModified = 0, IsConflicted = 0 where LocalId = ?",
                noteId);
        }

        #endregion

        #region " Note 情報操作 "

        /// <summary>
        /// ノート名を変更する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public static async Task<LocalNote> RenameNoteAsync(
            this SQLiteConnection connection,
            Guid noteId,
            string newName)
        {
            // One timestamp is reused for ModifiedAt, ForceUploadRequestAt and the base of
            // UploadDelayUntil, so the three agree.
            var updatingTime = DateTime.UtcNow;

            // 対象のノートを取得
            var noteToUpadte = await connection.FindAsync<LocalNote>(noteId);

            // A missing note returns null and nothing is written.
            if (noteToUpadte == null)
            {
                return null;
            }

            // ノート情報を更新
            noteToUpadte.Name = newName;
            noteToUpadte.IsModified = true;
            noteToUpadte.ModifiedAt = updatingTime;

            // The course condition is matched on the note's ConditionGroupKey. Its DisplayOrder
            // goes to IntervalUploadTime, whose result is added as seconds to form the upload
            // delay.
            var conditions = await connection.Table<LocalCourseCondition>().FirstOrDefaultAsync(x => x.GroupKey == noteToUpadte.ConditionGroupKey);

            // アップロード予約
            noteToUpadte.ForceUploadRequestAt = updatingTime;
            // The reservation is set directly and replaces any earlier one, and UploadDelayUntil
            // becomes now plus the interval. Unlike ReserveNoteUploadingAsync, both values are
            // replaced even when the stored ones were later.
            noteToUpadte.UploadDelayUntil = updatingTime.AddSeconds(IntervalUploadTime(conditions.DisplayOrder));

            // 変更保存
            await connection.UpdateAsync(noteToUpadte);

            // UpdateAsync writes every mapped column of the row, keyed by primary key, and the
            // same updated object is returned.
            return noteToUpadte;
        }

        #endregion

        #region " Note アップロード操作 "

        /// <summary>
        /// ノートのサーバー更新を予約する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <param name="immediate"></param>
        /// <returns></returns>
        public static async Task ReserveNoteUploadingAsync(
            this SQLiteConnection connection,
            Guid noteId,
            bool immediate)
        {
            // requestTime is the base for both the reservation time and the end of the delay.
            var requestTime = DateTime.UtcNow;

            // 30 seconds is the fallback delay, replaced by the diagnostics setting when that can
            // be read.
            var forceUploadDelayInSeconds = 30.0;

            // ここでは取得できれば退避値を使うようにする。
            try
            {
                // Any exception while reading the setting is swallowed, including the one a null
                // result raises when its property is read, and the fallback stays.
                var diagnosticsSettings = await ApplicationSettingRepository.GetValueAsync<DiagnosticsSettings>(ApplicationSettingKeys.DiagnosticsSettings);
                forceUploadDelayInSeconds = diagnosticsSettings.ForceUploadDelayInSeconds;
            }
            catch
            {
            }

            // immediate sets the delay target to now, but an existing later delay end is kept (see
            // below).
            var delaySeconds = immediate ? 0.0 : forceUploadDelayInSeconds;

            var selectNote = "select * from Notes where LocalId = ?";
            var updateNote = "update Notes set ForceUploadRequestAt = ?, UploadDelayUntil = ? where LocalId = ?";

            // The note is read by LocalId. An unknown id returns without writing.
            var noteQeury = await connection.QueryAsync<LocalNote>(selectNote, noteId);
            var note = noteQeury.FirstOrDefault();

            if (note == null)
            {
                return;
            }

            // The reservation only moves forward. A null or older ForceUploadRequestAt is replaced
            // with now; a stored value later than now is kept.
            if (note.ForceUploadRequestAt == null || note.ForceUploadRequestAt < requestTime)
            {
                note.ForceUploadRequestAt = requestTime;
            }

            // UploadDelayUntil is likewise only extended. For example, with a 30 s delay and a
            // stored end 50 s from now, the stored end stays; with a stored end 10 s from now, it
            // moves to 30 s from now. With immediate set the target is now, so a later stored end
            // is not shortened.
            if (note.UploadDelayUntil == null || note.UploadDelayUntil < requestTime.AddSeconds(delaySeconds))
            {
                note.UploadDelayUntil = requestTime.AddSeconds(delaySeconds);
            }

            // Both columns are written back even when neither changed, bound in the order
            // ForceUploadRequestAt, UploadDelayUntil, LocalId.
            await connection.ExecuteAsync(updateNote, note.ForceUploadRequestAt, note.UploadDelayUntil, noteId);
        }

        /// <summary>
        /// 予約されているノートのアップロードの実施を確認する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task<bool> EnsureNoteForceUploadIfReservedAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            var requestTime = DateTime.UtcNow;

            // Only a note whose reservation is strictly earlier than now qualifies. A null
            // reservation, or one at or after now, returns false without writing.
            var selectNote = @"
select
	*
from
	Notes
where
	LocalId = ? 
    and ForceUploadRequestAt is not null
    and ForceUploadRequestAt < ?
";

            var query = await connection.QueryAsync<LocalNote>(selectNote, noteId, requestTime);
            var note = query.FirstOrDefault();

            if (note == null)
            {
                return false;
            }

            // Restamping changes the value that CommitNoteUploadingAsync compares against. A
            // commit that still carries the earlier ForceUploadRequestAt then matches no row.
            note.ForceUploadRequestAt = requestTime;

            var updateNote = "update Notes set ForceUploadRequestAt = ? where LocalId = ?";

            await connection.ExecuteAsync(updateNote, note.ForceUploadRequestAt, noteId);

            // true means a reservation existed and was refreshed to now.
            return true;
        }

        /// <summary>
        /// ノートのサーバー更新までの時間を設定したデフォルト値まで延期する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public static async Task DelayNoteUploadingAsync(
            this SQLiteConnection connection,
            Guid noteId)
        {
            // Unlike ReserveNoteUploadingAsync, a failure to read the settings is not caught here
            // and reaches the caller.
            var diagnosticsSettings = await ApplicationSettingRepository.GetValueAsync<DiagnosticsSettings>(ApplicationSettingKeys.DiagnosticsSettings);
            var delaySeconds = diagnosticsSettings.UploadDelayUntilInSeconds;

            var updatedTime = DateTime.UtcNow;

            var selectNote = "select * from Notes where LocalId = ?";
            var updateNote = "update Notes set UploadDelayUntil = ? where LocalId = ?";

            var noteQeury = await connection.QueryAsync<LocalNote>(selectNote, noteId);
            var note = noteQeury.FirstOrDefault();

            if (note == null)
            {
                return;
            }

            // The delay end only moves later. For example, with 60 s configured and a stored end
            // 90 s away, nothing changes; with one 20 s away, it becomes 60 s away.
            // ForceUploadRequestAt is not touched.
            if (note.UploadDelayUntil == null || note.UploadDelayUntil < updatedTime.AddSeconds(delaySeconds))
            {
                note.UploadDelayUntil = updatedTime.AddSeconds(delaySeconds);
            }

            await connection.ExecuteAsync(updateNote, note.UploadDelayUntil, noteId);
        }
        
        /// <summary>
        /// ノートのサーバー更新予約をキャンセルする。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteId"></param>
        /// <param name="modifiedAt"></param>
        /// <returns></returns>
        public static async Task CancelNoteUploadingAsync(
            this SQLiteConnection connection,
            Guid noteId,
            DateTime modifiedAt)
        {
            // Both reservation columns become null and ModifiedAt takes the passed value, while
            // IsModified is unchanged. PeekUploadTargetNoteAsync requires ForceUploadRequestAt to
            // be set, so the note is not picked again until a new reservation is made.
            var updateNote = "update Notes set ForceUploadRequestAt = null, UploadDelayUntil = null, ModifiedAt = ? where LocalId = ?";

            await connection.ExecuteAsync(updateNote, modifiedAt, noteId);
        }
        
        /// <summary>
        /// ノートの更新確定処理
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="noteLocalId"></param>
        /// <param name="noteRemoteId"></param>
        /// <param name="version"></param>
        /// <param name="modifiedAt"></param>
        /// <param name="forceUploadRequestAt"></param>
        /// <returns></returns>
        public static async Task CommitNoteUploadingAsync(
            this SQLiteConnection connection,
            Guid noteLocalId,
            long noteRemoteId,
            long version,
            DateTime modifiedAt,
            DateTime forceUploadRequestAt)
        {
            // The update applies only while ForceUploadRequestAt still equals the value captured
            // when the upload began. If the note was restamped or re-reserved in between, no row
            // matches, IsModified stays 1 and the note stays pending. On a match the note takes
            // the server Id and Version, and its reservation is cleared.
            var updateNote = "update Notes set Id = ?, Version = ?, ForceUploadRequestAt = null, UploadDelayUntil = null, IsModified = 0, ModifiedAt = ? where LocalId = ? and ForceUploadRequestAt = ?";

            // Five values bind in order: remote id, version, modifiedAt, local id, expected
            // reservation time.
            await connection.ExecuteAsync(updateNote, noteRemoteId, version, modifiedAt, noteLocalId, forceUploadRequestAt);
        }
        
        /// <summary>
        /// ノートのサーバー最終更新日より大きい日時の最小値を取得
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <returns></returns>
        public static async Task<DateTime?> MinNoteModifiedAtAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser)
        {
            // The subquery takes the newest ModifiedAt among this user's notes with no pending
            // changes, or the literal fallback when there are none. The outer query then lists
            // every note of the user with a later ModifiedAt, pending or not.
            var selectNote = @"
select
	ModifiedAt
from
	Notes
where
	ServerUri = ? and UserSerial = ? and ModifiedAt > (
		select
			ifnull(Max(ModifiedAt), '2000-01-01')
		from
			Notes
		where
			ServerUri = ? and UserSerial = ? and IsModified = 0
	)
order by
	ModifiedAt asc";

            // Server URI and user serial appear twice, first for the outer query and then for the
            // subquery, matching the order of the ? marks.
            var parameters = new object[]
            {
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
            };

            // The query orders by ModifiedAt ascending, so the first value returned is the
            // minimum. The result is null when no row qualifies.
            var query = await connection.QueryScalarsAsync<DateTime?>(selectNote, parameters);
            var modifiedAt = query.FirstOrDefault();

            return modifiedAt;
        }
        
        /// <summary>
        /// サーバーへアップロードが必要なノートを選択する。
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="signedInUser"></param>
        /// <param name="delaySeconds"></param>
        /// <returns></returns>
        public static async Task<LocalNote> PeekUploadTargetNoteAsync(
            this SQLiteConnection connection,
            ISignedInUser signedInUser,
            double delaySeconds)
        {
            var requestTime = DateTime.UtcNow;

            // A note is an upload target when it has pending changes, a reservation earlier than
            // now, and an UploadDelayUntil earlier than now plus delaySeconds. A null
            // UploadDelayUntil fails the < test and excludes the note.
            var selectNote = @"
select
	*
from
	Notes
where
	ServerUri = ? and
	UserSerial = ? and
	IsModified = 1 and
	ForceUploadRequestAt is not null and
	ForceUploadRequestAt < ? and
	UploadDelayUntil < ?
";

            // delaySeconds widens or narrows the delay window. With 10, a note whose delay ends 5
            // s from now already qualifies; with -5, the delay must have ended more than 5 s ago.
            var parameters = new object[]
            {
                signedInUser.ServerInformation.UriString,
                signedInUser.PersonalUser.Id,
                requestTime,
                requestTime.AddSeconds(delaySeconds),
            };

            var query = await connection.QueryAsync<LocalNote>(selectNote, parameters);
            // The query has no order by, so which note comes first when several qualify is not
            // fixed. The result is null when none qualifies.
            var note = query.FirstOrDefault();

            return note;
        }

        #endregion
    }
}
