/*
 * Maps a timeline entry view model to one of ten templates set from markup. A separator gets
 * SeparatorTemplate, each of the four entry kinds gets its sent or received template by
 * ActivityType, and anything else gets UnknownTemplate. A template property left unset returns
 * null.
 */
using QuataTix.ViewModels.DataExchange;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. Picks the template of a timeline entry by its kind and by whether it was sent or received.
    /// </summary>
    public sealed class Timeline2EntryItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate SentShareTemplate { get; set; }
        public DataTemplate ReceivedShareTemplate { get; set; }
        public DataTemplate SentAssignmentTemplate { get; set; }
        public DataTemplate ReceivedAssignmentTemplate { get; set; }
        public DataTemplate SentSubmissionTemplate { get; set; }
        public DataTemplate ReceivedSubmissionTemplate { get; set; }
        public DataTemplate SentReplyTemplate { get; set; }
        public DataTemplate ReceivedReplyTemplate { get; set; }
        public DataTemplate SeparatorTemplate { get; set; }

        /// <summary>
        /// The type tests run in order and stop at the first match. Any ActivityType other than
        /// Sent picks the received template, so a reply entry with a non-Sent value shows
        /// ReceivedReplyTemplate.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item is SeparatorTimeline2EntryViewModel) return SeparatorTemplate;
            var share = item as ShareTimeline2EntryViewModel;
            if (share != null) return share.ActivityType == ActivityType.Sent ? SentShareTemplate : ReceivedShareTemplate;
            var assignment = item as AssignmentTimeline2EntryViewModel;
            if (assignment != null) return assignment.ActivityType == ActivityType.Sent ? SentAssignmentTemplate : ReceivedAssignmentTemplate;
            var submission = item as SubmissionTimeline2EntryViewModel;
            if (submission != null) return submission.ActivityType == ActivityType.Sent ? SentSubmissionTemplate : ReceivedSubmissionTemplate;
            var reply = item as ReplyTimeline2EntryViewModel;
            if (reply != null) return reply.ActivityType == ActivityType.Sent ? SentReplyTemplate : ReceivedReplyTemplate;
            // Reached for a null item and for any item that is none of the five view model types.
            return UnknownTemplate;
        }
    }
}
