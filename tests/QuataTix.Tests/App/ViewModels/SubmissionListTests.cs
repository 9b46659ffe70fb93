/*
 * Builds a SubmitDocumentCollection for a signed-in teacher, merges statuses for four users and
 * submissions from two students, then switches PreviewMode and checks the tile order. The
 * collection is expected to keep one tile per user, teacher included. GetOrder, GetItemOrder and
 * GetItemAt must agree: the tile at position i reports order i, and position 4, past the end,
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravoNia.UI;
using Prism.Events;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.ScreenSharing;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class SubmissionListTests
    {
        private static RemoteUser Person(long id, string signIn, Role role, string sortKey = null) =>
            new RemoteUser(new SignInId(signIn, "school"), id, signIn, "", "en", role, sortKey);

        /// <summary>
        /// Student 4 submitted five minutes before student 2, so ascending time gives 4, 2 and
        /// descending gives 2, 4, each followed by 3 then 1. By sign-in, user 3, which has sort key
        /// k, comes before s2 and s4, with the teacher last.
        /// </summary>
        [Theory]
        [InlineData(SubmissionPreviewMode.OrderByTimestampAscending, new long[] { 4, 2, 3, 1 })]
        [InlineData(SubmissionPreviewMode.OrderByTimestampDescending, new long[] { 2, 4, 3, 1 })]
        [InlineData(SubmissionPreviewMode.OrderBySignInId, new long[] { 3, 2, 4, 1 })]
        [InlineData(SubmissionPreviewMode.SuppressName, new long[] { 4, 2, 1, 3 })]
        public void SubmissionTilesAreOnePerUserInThePreviewModesOrder(SubmissionPreviewMode mode, long[] order)
        {
            var me = Fake.Of<ISignedInUser>(("get_PersonalUser", _ => Person(1, "t1", Role.Teacher)));
            var session = Fake.Of<INoteSession>(("get_SignedInUser", _ => me));
            var tiles = new SubmitDocumentCollection(new EventAggregator(), new KeyResources(), new SafeCommandFactory(null), session, null, null, null, null,
                new BooleanViewModel(), new BooleanViewModel(), new ScreenSharingSyncState(), null, null, SubmissionPreviewMode.OrderBySignInId, false, false);
            var users = new[] { Person(1, "t1", Role.Teacher), Person(2, "s2", Role.Student), Person(3, "s3", Role.Student, "k"), Person(4, "s4", Role.Student) };
            var changes = 0;
            tiles.OrderChanged += (s, e) => changes++;

            // Users 1 and 2 are Good and users 3 and 4 are LoggedOut.
            tiles.MergeUserStatusInfoList(users.Select(u => new UserStatusInfo(u.Id, u, u.Id <= 2 ? RemoteUserStatus.Good : RemoteUserStatus.LoggedOut)).ToList());
            var at = new DateTimeOffset(2024, 4, 1, 10, 0, 0, TimeSpan.Zero);
            tiles.MergeSubmittedDocumentInfoList(new List<SubmittedDocumentInfo>
            {
                new SubmittedDocumentInfo(null, 4, users[3], at),
                new SubmittedDocumentInfo(null, 2, users[1], at.AddMinutes(5)),
            });
            // The two merges are expected to raise OrderChanged twice in all.
            Assert.Equal(2, changes);
            tiles.PreviewMode = mode;

            Assert.Equal(4, tiles.Count);
            Assert.Equal(order, tiles.GetOrder().Select(t => t.PublisherId));
            Assert.Equal(order.Select((id, i) => i), tiles.GetOrder().Select(tiles.GetItemOrder));
            Assert.Same(tiles.GetOrder().Last(), tiles.GetItemAt(3));
            Assert.Null(tiles.GetItemAt(4));
        }
    }
}
