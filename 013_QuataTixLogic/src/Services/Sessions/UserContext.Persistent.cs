/*
 * Mirrors course listings fetched from a server into the local SQLite store, scoped to the
 * signed-in user's server URI and user id. Each UpdateCoursesAsync overload walks remote
 * categories and first ensures the category header's local row (a subject or a user group). It
 * then ensures the other header entity for each course, followed by the course itself, so every
 * course can be linked by local ids. Each ensure step reports whether it inserted or changed a
 * row. The overload returns true if any step did.
 */
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Local;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>
        /// Finds or creates the local row for a remote user group and returns it with a flag that
        /// is true when a row was inserted or renamed. Rows are keyed by remote id, server URI and
        /// user id together, so the same group id seen under another server or account gets its own
        /// row with its own LocalId.
        /// </summary>
        private async Task<KeyValuePair<LocalUserGroup, bool>> EnsureLocalUserGroupAsync(SQLiteConnection connection, RemoteUserGroup remoteUserGroup)
        {
            var localUserGroup = await connection.FindAsync<LocalUserGroup>(entry =>
                entry.RemoteId == remoteUserGroup.GroupId &&
                entry.ServerUri == _signedInUser.ServerInformation.UriString &&
                entry.UserSerial == _signedInUser.PersonalUser.Id);
            if (localUserGroup == null)
            {
                localUserGroup = new LocalUserGroup
                {
                    LocalId = Guid.NewGuid(),
                    RemoteId = remoteUserGroup.GroupId,
                    Name = remoteUserGroup.GroupName,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    UserSerial = _signedInUser.PersonalUser.Id,
                };
                await connection.InsertAsync(localUserGroup);
                return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
            }
            else if (localUserGroup.Name != remoteUserGroup.GroupName)
            {
                localUserGroup.Name = remoteUserGroup.GroupName;
                await connection.UpdateAsync(localUserGroup);
                return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
            }
            return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, false);
        }

        /// <summary>
        /// Finds or creates the local course and links it to the given subject and user group by
        /// their LocalIds, which must already exist in the store. Returns true when the row was
        /// inserted or any tracked field changed.
        /// </summary>
        private async Task<bool> EnsureLocalCourseAsync(SQLiteConnection connection, IRemoteCourse remoteCourse, LocalSubject localSubject, LocalUserGroup localUserGroup, CourseQueryTypes queryTypes)
        {
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var inSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            var isArchive = queryTypes.HasFlag(CourseQueryTypes.IsArchive);
            // Uses the same three-part key as the user group lookup, so a course is unique per
            // remote id, server and user.
            var localCourse = await connection.FindAsync<LocalCourse>(entry =>
                entry.RemoteId == remoteCourse.CourseId &&
                entry.ServerUri == _signedInUser.ServerInformation.UriString &&
                entry.UserSerial == _signedInUser.PersonalUser.Id);
            if (localCourse == null)
            {
                localCourse = new LocalCourse
                {
                    LocalId = Guid.NewGuid(),
                    RemoteId = remoteCourse.CourseId,
                    LocalUserGroupId = localUserGroup.LocalId,
                    LocalSubjectId = localSubject.LocalId,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    UserSerial = _signedInUser.PersonalUser.Id,
                    CreatedAt = remoteCourse.CreatedAt.UtcDateTime,
                    IsOwn = isOwn,
                    InSchool = inSchool,
                    IsArchive = isArchive,
                };
                await connection.InsertAsync(localCourse);
                return true;
            }
            else
            {
                var result = false;
                if (localCourse.LocalUserGroupId != localUserGroup.LocalId)
                {
                    localCourse.LocalUserGroupId = localUserGroup.LocalId;
                    result = true;
                }
                if (localCourse.LocalSubjectId != localSubject.LocalId)
                {
                    localCourse.LocalSubjectId = localSubject.LocalId;
                    result = true;
                }
                if (localCourse.CreatedAt != remoteCourse.CreatedAt.UtcDateTime)
                {
                    localCourse.CreatedAt = remoteCourse.CreatedAt.UtcDateTime;
                    result = true;
                }
                // IsOwn and InSchool are only ever switched on here, never off. A course first
                // stored with IsOwn=true, then met by a query with only InSchool set, ends with
                // both true, and the call returns true.
                if (!localCourse.IsOwn && isOwn)
                {
                    localCourse.IsOwn = true;
                    result = true;
                }
                if (!localCourse.InSchool && inSchool)
                {
                    localCourse.InSchool = true;
                    result = true;
                }
                // Unlike the two flags above, IsArchive follows the latest query in both
                // directions.
                if (localCourse.IsArchive != isArchive)
                {
                    localCourse.IsArchive = isArchive;
                    result = true;
                }
                // IsMissing is cleared and the row written on every visit, even when nothing else
                // changed. That clearing does not count toward the returned flag.
                localCourse.IsMissing = false;
                await connection.UpdateAsync(localCourse);
                return result;
            }
        }

        /// <summary>
        /// Handles categories headed by a subject whose courses carry a user group header. Every
        /// category and course is processed even after a change is found, because each ensure call
        /// runs before its flag is checked.
        /// </summary>
        private async Task<bool> UpdateCoursesAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories, CourseQueryTypes queryTypes)
        {
            var result = false;
            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                // The subject is ensured once per category, before its courses, so its LocalId is
                // ready for each course link.
                var localSubject = await this.EnsureLocalSubjectAsync(connection, remoteCourseCategory.Header);
                if (localSubject.Value)
                    result = true;
                foreach (var remoteCourse in remoteCourseCategory)
                {
                    var localUserGroup = await this.EnsureLocalUserGroupAsync(connection, remoteCourse.Header);
                    if (localUserGroup.Value)
                        result = true;
                    if (await this.EnsureLocalCourseAsync(connection, remoteCourse, localSubject.Key, localUserGroup.Key, queryTypes))
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of the overload above for categories headed by a user group, with each course
        /// carrying a subject header; only the order in which the two entities are ensured differs.
        /// </summary>
        private async Task<bool> UpdateCoursesAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories, CourseQueryTypes queryTypes)
        {
            var result = false;
            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                var localUserGroup = await this.EnsureLocalUserGroupAsync(connection, remoteCourseCategory.Header);
                if (localUserGroup.Value)
                    result = true;
                foreach (var remoteCourse in remoteCourseCategory)
                {
                    var localSubject = await this.EnsureLocalSubjectAsync(connection, remoteCourse.Header);
                    if (localSubject.Value)
                        result = true;
                    if (await this.EnsureLocalCourseAsync(connection, remoteCourse, localSubject.Key, localUserGroup.Key, queryTypes))
                        result = true;
                }
            }
            return result;
        }
    }
}
