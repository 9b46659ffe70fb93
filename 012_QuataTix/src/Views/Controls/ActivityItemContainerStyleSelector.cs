/*
 * Chooses the item container Style for each activity-history entry. SelectStyleCore accepts only
 * items that implement IActivityViewModel and passes them to SelectActivityStyle. That method
 * tests for a document activity first and a submission activity second, then switches on
 * ActivityType to pick the sent or received style. If any of the four specific styles is left
 * unset, or the item is of another type, UnknownStyle is used instead.
 */
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 活動履歴アイテムコンテナの <see cref="Style"/> を選択します。
    /// </summary>
    public sealed class ActivityItemContainerStyleSelector : StyleSelector
    {
        /// <summary>
        /// 未知の場合に使用される <see cref="Style"/> を取得・設定します。
        /// </summary>
        public Style UnknownStyle { get; set; }

        /// <summary>
        /// 送信済みのファイルを使用したアイテムに適用される <see cref="Style"/> を取得・設定します。
        /// </summary>
        public Style SentDocumentActivityStyle { get; set; }

        /// <summary>
        /// 受信済みのファイルを使用したアイテムに適用される <see cref="Style"/> を取得・設定します。
        /// </summary>
        public Style ReceivedDocumentActivityStyle { get; set; }

        /// <summary>
        /// 送信済みの提出物を使用したアイテムに適用される <see cref="Style"/> を取得・設定します。
        /// </summary>
        public Style SentSubmissionActivityStyle { get; set; }

        /// <summary>
        /// 受信済みの提出物を使用したアイテムに適用される <see cref="Style"/> を取得・設定します。
        /// </summary>
        public Style ReceivedSubmissionActivityStyle { get; set; }

        /// <summary>
        /// Each scoped block tries one concrete type with an as-cast and returns on the first
        /// match, so the submission check runs only when the document cast yields null.
        /// </summary>
        private Style SelectActivityStyle(IActivityViewModel viewModel)
        {
            {
                var documentActivityViewModel = viewModel as DocumentActivityViewModel;
                if (documentActivityViewModel != null)
                {
                    switch (documentActivityViewModel.ActivityType)
                    {
                        case ActivityType.Sent:
                            // For example, a sent document activity with SentDocumentActivityStyle
                            // left unset in XAML gets UnknownStyle instead of null.
                            return this.SentDocumentActivityStyle ?? this.UnknownStyle;
                        case ActivityType.Received:
                            return this.ReceivedDocumentActivityStyle ?? this.UnknownStyle;
                        default:
                            // An ActivityType other than Sent or Received is not mapped to
                            // UnknownStyle; style selection throws instead.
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
                            return this.SentSubmissionActivityStyle ?? this.UnknownStyle;
                        case ActivityType.Received:
                            return this.ReceivedSubmissionActivityStyle ?? this.UnknownStyle;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }
            }
            // Reached by IActivityViewModel implementations that are neither document nor
            // submission activities.
            return this.UnknownStyle;
        }

        protected override Style SelectStyleCore(object item, DependencyObject container)
        {
            // Null and non-activity items make the cast yield null, so they get UnknownStyle
            // without throwing.
            var viewModel = item as IActivityViewModel;
            if (viewModel != null)
            {
                return this.SelectActivityStyle(viewModel);
            }
            return this.UnknownStyle;
        }
    }
}
