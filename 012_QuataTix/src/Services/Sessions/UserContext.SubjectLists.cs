/*
 * Builds subject lists for the signed-in user from the local database and pairs each subject with
 * a readable detail string. The public list and validate methods first refresh course data through
 * the update methods. They then take the locked connection from the local database service and run
 * one query with the signed-in user. The handle is disposed as the using block exits, which ends
 * the lock. The two detail methods pair each subject with a comma-joined list of names and sort
 * the pairs by that string; one reads group names through an open handle, the other asks the
 * remote client for teacher names.
 */
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext :
        IUserContext
    {
        /// <summary>
        /// Returns the subjects that the query does not count as the user's own within the given
        /// group. Teacher courses and school courses are both refreshed first, so the query reads
        /// rows those updates have written.
        /// </summary>
        public async Task<List<LocalSubject>> ListNotOwnSubjectsAsync(
            RemoteUserGroup userGroup,
            CancellationToken cancellationToken
            )
        {
            await
                UpdateCoursesForTeacherAsync(
                    false,
                    cancellationToken: cancellationToken
                    );
            await
                UpdateCoursesInSchoolAsync(
                    false,
                    cancellationToken: cancellationToken
                    );

            using (var handle =
                await
                    _localDatabaseService.LockConnectionAsync(
                        cancellationToken
                        )
                )
            {
                var subjects =
                    await
                        handle.Connection.ListNotOwnSubjectsByUserGroupAsync(
                            signedInUser: _signedInUser,
                            userGroup: userGroup
                            );

                return subjects;
            }
        }

        /// <summary>
        /// Completes normally when the user has no own subject of this name in the group, and
        /// throws ArgumentException otherwise. Only teacher courses are refreshed before the check.
        /// </summary>
        public async Task ValidateSubjectAndUserGroupAsync(
            RemoteUserGroup userGroup,
            string subjectName,
            CancellationToken cancellationToken
            )
        {
            await
                UpdateCoursesForTeacherAsync(
                    false,
                    cancellationToken: cancellationToken
                    );

            using (var handle =
                await
                    _localDatabaseService.LockConnectionAsync(
                        cancellationToken
                        )
                )
            {
                var exists =
                    await
                        handle.Connection.ExistsOwnSubjectsBySubjectNameInUserGroupAsync(
                            signedInUser: _signedInUser,
                            subjectName: subjectName,
                            userGroup: userGroup
                            );

                if (exists)
                {
                    // The message is the localized format string, filled with the group name as
                    // the first argument and the subject name as the second.
                    throw
                        new ArgumentException(
                            String.Format(
                                _resourceLoader.GetString(
                                    "Code_AlreadyJoinToGroupFormat"
                                    ),
                                userGroup.GroupName,
                                subjectName
                                )
                            );
                }
            }
        }

        /// <summary>
        /// Takes a handle the caller already holds, so it does no locking of its own. The caller
        /// must keep that handle open until the returned task completes.
        /// </summary>
        private static async Task<List<KeyValuePair<LocalSubject, String>>> DetailNotOwnSubjectsAsync(
            SQLiteConnectionHandle handle,
            IEnumerable<LocalSubject> subjects
            )
        {
            var result =
                new List<KeyValuePair<LocalSubject, String>>();

            // Queries run one after another on the same connection, one per subject. An empty
            // input gives an empty list.
            foreach (var subject in
                        subjects)
            {
                var userGroups =
                    await
                        handle.Connection.ListUserGroupsBySubjectAsync(
                            subject
                            );

                // Group names keep the order the query returns them in, unlike the teacher names
                // below, which are sorted before joining.
                var detail =
                    String.Join(
                        ", ",
                        userGroups.Select(
                            entry =>
                            entry.Name
                            )
                        );

                result.Add(
                    new KeyValuePair<LocalSubject, String>(subject, detail)
                    );
            }

            // Orders pairs by the joined string using culture-aware comparison, so a subject whose
            // detail is "Art, Music" comes before one with "Biology".
            result.Sort(
                delegate(KeyValuePair<LocalSubject, String> left, KeyValuePair<LocalSubject, String> right)
                {
                    return String.Compare(left.Value, right.Value);
                }
                );

            return result;
        }

        public async Task<List<KeyValuePair<LocalSubject, String>>> DetailOwnSubjectsAsync(
            IEnumerable<LocalSubject> subjects,
            CancellationToken cancellationToken
            )
        {
            var result =
                new List<KeyValuePair<LocalSubject, String>>();

            // Makes one remote call per subject, each awaited in turn, with no database lock held.
            // The cancellation token is passed to every call.
            foreach (var subject in
                        subjects)
            {
                var users =
                    await
                        _remoteClientService.GetTeachersOfSubjectAsync(
                            signedInUser: _signedInUser,
                            subjectId: subject.RemoteId,
                            cancellationToken: cancellationToken
                            );

                // Sorting before joining turns a returned "Lee, Ada" into "Ada, Lee". The same set
                // of teachers therefore yields the same detail string whatever order the remote
                // service returns them in.
                users.Sort(
                    delegate(UserTag left, UserTag right)
                    {
                        return String.Compare(left.Name, right.Name);
                    }
                    );

                var detail =
                    String.Join(
                        ", ",
                        users.Select(
                            entry =>
                            entry.Name
                            )
                        );

                result.Add(
                    new KeyValuePair<LocalSubject, String>(subject, detail)
                    );
            }

            result.Sort(
                delegate(KeyValuePair<LocalSubject, String> left, KeyValuePair<LocalSubject, String> right)
                {
                    return String.Compare(left.Value, right.Value);
                }
                );

            return result;
        }

        /// <summary>
        /// Reads the stored groups for the subject id without refreshing courses first, so the
        /// result reflects whatever the last update wrote.
        /// </summary>
        public async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(
            Int64 subjectId,
            CancellationToken cancellationToken
            )
        {
            using (var handle =
                await
                    _localDatabaseService.LockConnectionAsync(
                        cancellationToken
                        )
                )
            {
                var userGroups =
                    await
                        handle.Connection.ListUserGroupsBySubjectAsync(
                            signedInUser: _signedInUser,
                            subjectId: subjectId
                            );

                return userGroups;
            }
        }
    }
}
