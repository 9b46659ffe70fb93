/*
 * Implements ITimelineDialogViewModel over a fixed list of six activity entries. The constructor
 * creates the dialog event and state and builds one RemoteUser. It wraps that user in two
 * SubmissionActivityViewModel entries and four DocumentActivityViewModel entries. The list goes to
 * a CollectionViewSource whose View backs TimelineView. Each entry is stamped with
 * DateTimeOffset.Now at construction. HideTimelineCommand, ProcessState and IsEnabled are never
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml.Data;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class TimelineDialogDesignViewModel: ITimelineDialogViewModel
    {
        /// <summary>
        /// Holds the activity list. TimelineView reads its View on each access instead of caching
        /// it, so it always reflects the Source assigned in the constructor.
        /// </summary>
        private readonly CollectionViewSource _collectionViewSource;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public TimelineDialogDesignViewModel()
		{
            DialogEvent = new DialogEvent();
            DialogState = new DravoNia.Foundation.ProcessState();

            _collectionViewSource = new CollectionViewSource();

            new BooleanViewModel();


            // This single RemoteUser is reused as the user of every entry. Repeated five times
            // with Enumerable.Repeat, it also forms the five-element user sequence passed to each
            // document entry.
            var teacher = new RemoteUser(
                new SignInId("teacher", "dravonia"),
                0,
                "太郎",
                "山田",
                "ja",
                Role.Teacher,
                null
            );

            // The entries use both ActivityType values, Received and Sent. The two submission
            // entries differ in their first bool (true, then false). The four document entries
            // pair each type with a final flag of true and then false, giving each combination
            // exactly once.
            var activities = new List<ViewModels.DataExchange.IActivityViewModel>
            {
                new ViewModels.DataExchange.SubmissionActivityViewModel(
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    ViewModels.DataExchange.ActivityType.Received,
                    teacher,
                    DateTimeOffset.Now,
                    new SubmissionTag(0, "こんにちわ"),
                    true,
                    false
                ),
                new ViewModels.DataExchange.SubmissionActivityViewModel(
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    ViewModels.DataExchange.ActivityType.Sent,
                    teacher,
                    DateTimeOffset.Now,
                    new SubmissionTag(0, "こんにちわ"),
                    false,
                    false
                ),
                new ViewModels.DataExchange.DocumentActivityViewModel(
                    null,
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    null,
                    null,
                    ViewModels.DataExchange.ActivityType.Sent,
                    teacher,
                    Enumerable.Repeat(teacher, 5), 
                    DateTimeOffset.Now,
                    null,
                    null,
                    true
                ),
                new ViewModels.DataExchange.DocumentActivityViewModel(
                    null,
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    null,
                    null,
                    ViewModels.DataExchange.ActivityType.Received,
                    teacher,
                    Enumerable.Repeat(teacher, 5), 
                    DateTimeOffset.Now,
                    null,
                    null,
                    true
                ),
                new ViewModels.DataExchange.DocumentActivityViewModel(
                    null,
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    null,
                    null,
                    ViewModels.DataExchange.ActivityType.Sent,
                    teacher,
                    Enumerable.Repeat(teacher, 5), 
                    DateTimeOffset.Now,
                    null,
                    null,
                    false
                ),
                new ViewModels.DataExchange.DocumentActivityViewModel(
                    null,
                    new DravoNia.UI.UnsafeCommandFactory(),
                    null,
                    null,
                    null,
                    ViewModels.DataExchange.ActivityType.Received,
                    teacher,
                    Enumerable.Repeat(teacher, 5), 
                    DateTimeOffset.Now,
                    null,
                    null,
                    false
                )
            };

            // Source is assigned once with the finished six-entry list; the view presents the
            // entries in list order, because no sort or filter is configured.
            _collectionViewSource.Source = activities;

            // PreviewDialogViewModel is the only child view model created here, and it is not
            // passed to any activity entry.
            PreviewDialogViewModel = new DocumentPreviewDialogDesignViewModel();
        }

        #region ITimelineDialogViewModel メンバ
        public ICollectionView TimelineView
        {
            get { return _collectionViewSource.View; }
        }

        public ICommand HideTimelineCommand { get; private set; }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; private set; }
        public DravoNia.Foundation.ProcessState ProcessState { get; private set; }
        public IDialogEvent DialogEvent { get; private set; }
        public DravoNia.Foundation.ProcessState DialogState { get; private set; }
        public bool IsEnabled { get; private set; }
		#endregion
    }
}
