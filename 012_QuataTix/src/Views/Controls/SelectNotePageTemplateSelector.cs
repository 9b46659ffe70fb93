/*
 * Picks the DataTemplate for a note-selection page view model by testing which view-model
 * interface the item implements, and falls back to UnknownTemplate.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote.Course;
using QuataTix.ViewModels.SelectNote.Note;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// <seealso cref="Views.SelectNote.Page"/>に表示する<seealso cref="DataTemplate"/>を提供します。
    /// </summary>
    public sealed class SelectNotePageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate ListPageContentTemplate { get; set; }
        public DataTemplate OwnCourseListTemplate { get; set; }
        public DataTemplate NoteListTemplate { get; set; }

        /// <summary>
        /// The order matters: note lists are checked first, and an own-course list falls through to
        /// the list-page check when OwnCourseListTemplate is null; UnknownTemplate itself may be
        /// null.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject dependencyObject)
        {
            if (item is INoteListViewViewModel)
            {
                return NoteListTemplate ?? UnknownTemplate;
            }
            else if (item is IOwnCourseListViewViewModel && OwnCourseListTemplate != null)
            {
                return OwnCourseListTemplate;
            }
            else if (item is IListPageContentViewModel)
            {
                return ListPageContentTemplate ?? UnknownTemplate;
            }
            return UnknownTemplate;
        }
    }
}
