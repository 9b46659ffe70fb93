/*
 * Chooses the DataTemplate that renders each activity-history entry, using the same rules as the
 * container style selector. SelectTemplateCore passes IActivityViewModel items to
 * SelectActivityTemplate. That method checks for a DocumentActivityViewModel before a
 * SubmissionActivityViewModel and picks the sent or received template by ActivityType. Unset
 * templates, unrecognized activity view models and non-activity items all resolve to
 * UnknownTemplate.
 */
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 活動履歴アイテムの <see cref="DataTemplate"/> を選択します。
    /// </summary>
    public sealed class ActivityItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 未知の場合に使用される <see cref="DataTemplate"/> を取得・設定します。
        /// </summary>
        public DataTemplate UnknownTemplate { get; set; }

        /// <summary>
        /// 送信済みのファイルを使用したアイテムに適用される <see cref="DataTemplate"/> を取得・設定します。
        /// </summary>
        public DataTemplate SentDocumentActivityTemplate { get; set; }

        /// <summary>
        /// 受信済みのファイルを使用したアイテムに適用される <see cref="DataTemplate"/> を取得・設定します。
        /// </summary>
        public DataTemplate ReceivedDocumentActivityTemplate { get; set; }

        /// <summary>
        /// 送信済みの提出物を使用したアイテムに適用される <see cref="DataTemplate"/> を取得・設定します。
        /// </summary>
        public DataTemplate SentSubmissionActivityTemplate { get; set; }

        /// <summary>
        /// 受信済みの提出物を使用したアイテムに適用される <see cref="DataTemplate"/> を取得・設定します。
        /// </summary>
        public DataTemplate ReceivedSubmissionActivityTemplate { get; set; }

        /// <summary>
        /// Each scoped block casts once and returns on its first match, so a document activity
        /// never reaches the submission check.
        /// </summary>
        private DataTemplate SelectActivityTemplate(IActivityViewModel viewModel)
        {
            {
                var documentActivityViewModel = viewModel as DocumentActivityViewModel;
                if (documentActivityViewModel != null)
                {
                    switch (documentActivityViewModel.ActivityType)
                    {
                        case ActivityType.Sent:
                            // The ?? fallback stops a missing XAML assignment from producing a
                            // null template; for example, a sent document activity with
                            // SentDocumentActivityTemplate unset renders with UnknownTemplate.
                            return this.SentDocumentActivityTemplate ?? this.UnknownTemplate;
                        case ActivityType.Received:
                            return this.ReceivedDocumentActivityTemplate ?? this.UnknownTemplate;
                        default:
                            // An unexpected ActivityType value throws ArgumentOutOfRangeException
                            // during template selection rather than falling back to
                            // UnknownTemplate.
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }
            {
                var submissionActivityViewModel = viewModel as SubmissionActivityViewModel;
                if (submissionActivityViewModel != null)
                {
                    switch (submissionActivityViewModel.ActivityType)
                    {
                        case ActivityType.Sent:
                            // Submission activities use their own sent and received templates,
                            // with the same fallback to UnknownTemplate when one is unset.
                            return this.SentSubmissionActivityTemplate ?? this.UnknownTemplate;
                        case ActivityType.Received:
                            return this.ReceivedSubmissionActivityTemplate ?? this.UnknownTemplate;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }
            // Any other IActivityViewModel implementation is shown with UnknownTemplate.
            return this.UnknownTemplate;
        }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject dependencyObject)
        {
            // The as-cast yields null for null or non-activity items, which then get
            // UnknownTemplate without throwing.
            var viewModel = item as IActivityViewModel;
            if (viewModel != null)
            {
                return this.SelectActivityTemplate(viewModel);
            }
            return this.UnknownTemplate;
        }
    }
}
