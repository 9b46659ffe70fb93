/*
 * Gives a view bound through IConfirmAddCoursePageViewModel a fixed set of sample texts and flags.
 * Each getter returns a constant, so the values never change and there is no state to keep.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ConfirmAddCoursePageDesignViewModel : IConfirmAddCoursePageViewModel
    {
        public string Title
        {
            get { return "Title Here"; }
        }

        public string Subtitle
        {
            // Empty rather than sample text, so the subtitle area has nothing to show while the
            // other texts do.
            get { return string.Empty; }
        }

        public bool HasMessage
        {
            get { return true; }
        }

        public string Message
        {
            get { return "Message Here"; }
        }


        public string UserGroupName
        {
            get { return "UserGroupName Here"; }
        }

        public string SubjectName
        {
            get { return "SubjectName Here"; }
        }

        public ICommand SubmitCommand
        {
            // Null, so no command runs when a control bound to it is activated.
            get { return null; }
        }

        public string SubmitLabel
        {
            get { return "Submit"; }
        }

        public string Comment
        {
            get { return "Comment Here"; }
        }

        public bool HasComment
        {
            get { return true; }
        }
    }
}
