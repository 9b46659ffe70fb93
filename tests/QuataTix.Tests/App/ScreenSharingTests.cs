using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using Prism.Events;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Documents;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Tests.App.ViewModels;
using QuataTix.Tests.UI;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Candidate;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using Windows.UI.Xaml.Data;
using Xunit;

namespace QuataTix.Tests.App
{
    public class ScreenSharingTests
    {
        private static RemoteUser Person(long id) => new RemoteUser(new SignInId("u" + id, "school"), id, "u" + id, "", "en", Role.Student, null);

        // The ready call that a receiver makes (NotifyScreenSharingPreparingAsync, {"state":0} to .../ready), as the
        // service runs it; the service is made without its constructor, which opens a Windows HTTP client. A server that
        // has screen sharing gets the body, a Windows.Data.Json object: activating it on Linux fails and crashes the test
        // host when the half-made Windows Runtime module is finalized, so only the refusal is followed here.
        [Fact]
        public async Task ReadyCallIsRefusedByServersWithoutScreenSharingBeforeItsRequest()
        {
            var service = (RemoteClientService)RuntimeHelpers.GetUninitializedObject(typeof(RemoteClientService));
            typeof(RemoteClientService).GetField("_networkStatusMonitor", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(service, Fake.Of<INetworkStatusMonitor>());

            // refused once, not renewed or retried
            var tokens = 0;
            var old = Fake.Of<ISignedInUserCore>(("GetPersonalToken", _ => { tokens++; return new SignedInToken(new ServerInformation(new Uri("https://school.example/")), "tok", 0); }));
            await Assert.ThrowsAsync<NotSupportedServerVersionApiException>(
                () => service.NotifyScreenSharingPreparingAsync(old, 12, "s1", CancellationToken.None));
            Assert.Equal(1, tokens);
        }

        [Fact]
        public void SharerWaitsUntilTheClassIsReadyOrChoosesNotToWait()
        {
            var sync = new ScreenSharingSyncState();
            var notices = new List<string>();
            sync.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
            Assert.False(sync.IsSyncWaiting);

            sync.SetClientReadyState(false);
            sync.SetClientReadyState(false);
            Assert.True(sync.IsSyncWaiting);
            Assert.Equal(new[] { "IsSyncWaiting" }, notices);

            // not waiting holds against later reports, until a client reports it is not ready again
            sync.DoNotWaitClients();
            sync.SetClientReadyState(false);
            Assert.False(sync.IsSyncWaiting);
            sync.SetClientReadyState(false, makeWatable: true);
            Assert.True(sync.IsSyncWaiting);
            sync.SetClientReadyState(true);
            Assert.False(sync.IsSyncWaiting);
            Assert.Equal(4, notices.Count(n => n == "IsSyncWaiting"));
        }

        [Fact]
        public void PresenterPlaysOnlyWhenTheOtherEndConfirmsTheCurrentPlayToken()
        {
            var sync = new ScreenSharingSyncState();
            var notices = new List<string>();
            sync.PropertyChanged += (s, e) => notices.Add(e.PropertyName);
            Assert.True(sync.CanPlaying);

            sync.ReceiverState = new ScreenReceiverState(ScreenReceiverBehavior.AsPresenterInFullscreen, "s1", 7);
            Assert.False(sync.CanPlaying);
            Assert.Contains("CanPlaying", notices);

            var session = Guid.NewGuid();
            sync.SetUserState(session, isPlaying: true, isLoaded: true);
            var token = (Guid)typeof(ScreenSharingSyncState).GetProperty("PlayToken", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sync);
            sync.SetRemoteState(true, Guid.NewGuid());
            Assert.False(sync.CanPlaying);
            sync.SetRemoteState(true, token);
            Assert.True(sync.CanPlaying);

            // the same play session keeps its confirmation; stopping, or waiting for the class, drops it
            sync.SetUserState(session, true, true);
            Assert.True(sync.CanPlaying);
            sync.SetClientReadyState(false);
            sync.SetUserState(session, true, true);
            Assert.False(sync.CanPlaying);
            sync.SetRemoteState(true, token);
            Assert.False(sync.CanPlaying);
        }

        // The status view model fills its members through the app's task queue, which runs on the UI dispatcher that
        // Linux lacks: the members are given as its setup gives them, and the counts are read as the status views read them.
        [Fact]
        public void StatusCountsOnlyConnectedClientsAndTheShareOfThemReady()
        {
            var sync = new ScreenSharingSyncState();
            var status = new ScreenSharingStatusViewViewModel(new EventAggregator(), new SafeCommandFactory(null), new RecordingService(), sync);
            Assert.Equal(0, status.UserCount);
            Assert.Equal(0.0, status.SyncProgressPercentage);

            var members = new ScreenSharingClientStatusCollection();
            void Member(long id, RemoteUserStatus user, ScreenSharingClientReadyState ready)
            {
                var member = new ScreenSharingClientStatusViewModel(new UserStatusInfo(id, Person(id), user));
                typeof(ScreenSharingClientStatusViewModel).GetProperty("ClientReadyState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(member, ready);
                members.Add(id, member);
            }
            Member(2, RemoteUserStatus.Good, ScreenSharingClientReadyState.Readied);
            Member(3, RemoteUserStatus.Good, ScreenSharingClientReadyState.Preparing);
            Member(4, RemoteUserStatus.Good, ScreenSharingClientReadyState.Unknown);
            Member(5, RemoteUserStatus.LoggedOut, ScreenSharingClientReadyState.Readied);
            Member(6, RemoteUserStatus.NoCourse, ScreenSharingClientReadyState.Readied);
            Member(7, RemoteUserStatus.IsClientBackground, ScreenSharingClientReadyState.Preparing);
            typeof(ScreenSharingStatusViewViewModel).GetField("_members", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(status, members);

            Assert.Equal(3, status.UserCount);
            Assert.Equal(1, status.ReadiedCount);
            Assert.Equal(2, status.NotReadiedCount);
            Assert.Equal(100.0 / 3, status.SyncProgressPercentage, 6);

            sync.SetClientReadyState(false);
            status.DoNotWaitCommand.Execute(null);
            Assert.False(status.SyncState.IsSyncWaiting);
        }

        // A presenter's document page is reported while it is shown; once the position moves off every card, a change
        // of the class's waiting state reports nothing, not the page that was left.
        [Fact]
        public void DocumentPageIsNoLongerReportedAfterThePositionLeavesTheCards()
        {
            var card = new TitleCard { Content = new ColorContent(new Windows.Foundation.Size(160, 90)), DocumentPageTag = new DocumentPageTag(41, 2, 7, null) };
            var page = new TitleCardViewModel(card, Fake.Of<ICardContainer>(
                ("get_DirtyState", _ => new DirtyState()), ("get_ResourceLoader", _ => new KeyResources()), ("get_IsVisibleControl", _ => new BooleanViewModel())));
            var position = 0;
            EventHandler<object> currentChanged = null;
            var clip = Fake.Of<ICollectionView>(("get_Count", _ => 1), ("get_Item", _ => page), ("get_CurrentPosition", _ => position),
                ("add_CurrentChanged", a => { currentChanged = (EventHandler<object>)a[0]; return null; }));
            var reported = new List<int>();
            var sync = new ScreenSharingSyncState();
            var monitor = new DocumentOperationMonitor(clip, sync, Fake.Of<IFullscreenDocumentOperationReporter>(
                ("ReportCurrentPage", a => { reported.Add(((IDocumentPageTag)a[0]).Page); return null; })));
            Assert.Equal(new[] { 2 }, reported);

            position = -1;
            currentChanged(clip, null);
            sync.SetClientReadyState(false);
            Assert.Equal(new[] { 2 }, reported);
        }

        // A clip's download moves one bar through its steps: a step's byte reports fill the share from the step before up to
        // its own end, and the next step starts where that one ended, so the bar never moves back.
        [Fact]
        public void DownloadProgressMovesOnlyForwardFromStepToStep()
        {
            var reported = new List<double>();
            var progress = new CompositeDownloadProgress(Fake.Of<IProgress<ProgressMessage>>(
                ("Report", a => { reported.Add(((ProgressMessage)a[0]).Percentage); return null; })), "Start!");
            progress.Next("small thumbnail", 10);
            progress.Report(new AmountOfDataTransferred(Guid.NewGuid(), 100, 50));
            progress.Next("asset", 60);
            progress.Report(new AmountOfDataTransferred(Guid.NewGuid(), 100, 0));
            progress.Report(new AmountOfDataTransferred(Guid.NewGuid(), 100, 50));
            progress.Finish("Completed!");
            Assert.Equal(new[] { 0.0, 5, 10, 10, 35, 100 }, reported);
        }
    }
}
