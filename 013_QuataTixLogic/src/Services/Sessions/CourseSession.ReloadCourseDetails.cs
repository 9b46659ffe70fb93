/*
 * Reloads a course session's details and open submissions from the remote side, and defines the
 * event arguments that carry a distributed document. ReloadCourseDetailsAsync fetches the course
 * details through _userContext and loads them into _courseData. It then requests the open
 * submissions and loads those too. Finally it resynchronizes the submission countdown timer. The
 * calls run strictly in sequence because each step reads state the previous one wrote.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI;
using QuataTix.Helpers;
using QuataTix.Logic.Models.Courses;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Documents.Pdf;
using QuataTix.Logic.Models.Documents.Snapshot;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Resources;
using QuataTix.Logic.Models.Spots;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Pages.Converters;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Repositories;
using QuataTix.Logic.Services.Storage;
using QuataTix.Logic.Utility;
using QuataTix.Remote;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml;
using DravoNia.Foundation;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// コースセッション
    /// </summary>
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, QuataTix.Logic.Services.Remote.IRemoteNotificationCallback
    {
        /// <summary>
        /// コース詳細と公開中の提出一覧を取得し直し、提出カウントダウンを同期する
        /// </summary>
        private async Task ReloadCourseDetailsAsync(CancellationToken token)
        {
            // The token flows into both remote calls; if either throws or is cancelled, the later
            // steps are skipped, so _courseData can keep the fresh details next to the previous
            // open-submission list.
            RemoteCourseDetails details = await _userContext.GetCourseDetailsAsync(Course.RemoteCourseId, token);
            _courseData.LoadCourseDetails(details);

            // LegacyCurrentSubmission is read only after LoadCourseDetails has run, so the request
            // uses whatever value loading the details left there.
            OpenSubmissionList openSubmissions = await ListOpenSubmissionsAsync(_courseData.LegacyCurrentSubmission, token);
            _courseData.LoadOpenSubmissionList(openSubmissions);

            // Runs last so the timer reflects the submission list loaded just above.
            SyncSubmissionCountDownTimer();
        }
    }

    /// <summary>
    /// Both values are set once in the constructor and exposed read-only.
    /// </summary>
    public sealed class DistributeNotifiedEventArgs : EventArgs
    {
        public DistributeNotifiedEventArgs(
            QuataTix.Logic.Models.Documents.Document document,
            long publisher)
        {
            _document = document;
            _publisher = publisher;
        }

        private readonly QuataTix.Logic.Models.Documents.Document _document;
        private readonly long _publisher;



        public QuataTix.Logic.Models.Documents.Document Document
        {
            get { return _document; }
        }

        public long Publisher
        {
            get { return _publisher; }
        }
    }
}
