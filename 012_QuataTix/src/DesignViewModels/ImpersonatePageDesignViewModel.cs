/*
 * Builds a sample impersonation flow with three levels of selection: grade, class group and
 * student. The constructor creates two grades with four groups each. It then selects the first
 * grade, that grade's first group and the first of two students, and exposes the same grade's
 * groups as StudentGroups so that the lists agree with the selections. The page flags, messages,
 * commands, nested dialog view models and both process states stay unassigned. CanGoBack and
 * CanGoForword always return true, and PageIndex is the only member with a public setter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    public sealed class ImpersonatePageDesignViewModel : IImpersonatePageViewModel
    {
        public ImpersonatePageDesignViewModel()
        {
            List<RemoteGrade> grades = new List<RemoteGrade>();
            RemoteGrade remoteGrade1 = new RemoteGrade("1");
            // Every group in both grades is given id 1, so the eight groups differ only by name
            // and cannot be told apart by id.
            remoteGrade1.UserGroups.Add(new RemoteUserGroup(1, "1年1組"));
            remoteGrade1.UserGroups.Add(new RemoteUserGroup(1, "1年2組"));
            remoteGrade1.UserGroups.Add(new RemoteUserGroup(1, "1年3組"));
            remoteGrade1.UserGroups.Add(new RemoteUserGroup(1, "1年4組"));
            grades.Add(remoteGrade1);
            RemoteGrade remoteGrade2 = new RemoteGrade("2");
            remoteGrade2.UserGroups.Add(new RemoteUserGroup(1, "2年1組"));
            remoteGrade2.UserGroups.Add(new RemoteUserGroup(1, "2年2組"));
            remoteGrade2.UserGroups.Add(new RemoteUserGroup(1, "2年3組"));
            remoteGrade2.UserGroups.Add(new RemoteUserGroup(1, "2年4組"));
            grades.Add(remoteGrade2);

            this.StudentGrades = grades;
            // SelectedStudentGrade holds the grade's Value string and not the RemoteGrade object,
            // which matches the string parameter of SelectStudentGradeCommand.
            this.SelectedStudentGrade = grades[0].Value;
            // Indexing grades[0] relies on the list built above being non-empty.
            // SelectedStudentGroup and StudentGroups both come from the first grade, so the
            // selected group is one of the groups shown.
            this.SelectedStudentGroup = grades[0].UserGroups[0];
            this.StudentGroups = grades[0].UserGroups;
            this.Students = new[] {new UserTag(1, "ロイロ太郎", null), new UserTag(2, "ロイロ次郎", null)};
            // First() picks the entry with id 1. It would throw on an empty array, which the
            // two-element literal above rules out.
            this.SelectedStudent = this.Students.First();

            // AvailablePageCount is set to 4 on its own, apart from the three page flags. None of
            // those flags is set, so no page is marked as the current one.
            this.AvailablePageCount = 4;
        }

        /// <summary>
        /// SchoolName and AppVersionString are expression-bodied and return constant strings, so no
        /// assignment can change them.
        /// </summary>
        public string SchoolName => "サンプル学校";

        public string SelectedStudentGrade { get; private set; }

        public IProcessState ShowProgressState{ get; }
        public IProcessState ProcessState{ get; }
        public string AppVersionString => "N.N.N(NNN)";

        public UserTag SelectedStudent { get; private set; }

        public IEnumerable<RemoteGrade> StudentGrades { get; private set; }

        public ICommand ReloadStudentGradePageCommand { get; private set; }

        public IAsyncCommand<RemoteUserGroup> SelectStudentGroupCommand { get; private set; }

        public IAsyncCommand ShowStudentGroupPageCommand { get; private set; }

        public IEnumerable<UserTag> Students { get; private set; }

        public IAsyncCommand<string> SelectStudentGradeCommand { get; private set; }

        public IAsyncCommand ShowStudentGradePageCommand { get; private set; }

        public int PageIndex{ get; set; }

        public RemoteUserGroup SelectedStudentGroup { get; private set; }

        public ICommand ReloadStudentGroupPageCommand { get; private set; }

        public IAsyncCommand<UserTag> SelectStudentCommand { get; private set; }

        public IAsyncCommand ShowStudentPageCommand { get; private set; }

        public ICommand ReloadStudentPageCommand { get; private set; }

        public ICommand ImpersonateAsStudentCommand { get; private set; }

        public bool IsOffline { get; private set; }

        public IEnumerable<RemoteUserGroup> StudentGroups { get; private set; }

        public bool IsStudentGradePage{ get; private set; }

        public bool IsStudentGroupPage{ get; private set; }

        public bool IsStudentPage{ get; private set; }

        public int AvailablePageCount{ get; private set; }

        public IAsyncCommand GoBackCommand { get; private set; }

        public IAsyncCommand GoForwordCommand { get; private set; }

        public bool CanGoBack => true;
        public bool CanGoForword => true;

        public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; private set; }

        public QuataTix.ViewModels.Controls.IQueryTextDialogViewModel QueryTeacherPasswordDialogViewModel { get; private set; }

        public ICommand TeacherCommand { get; private set; }

        public ITeacherQuickLoginDialogViewModel TeacherQuickLoginDialogViewModel { get; private set; }

        public bool HasStudentGradePageMessage { get; private set; }

        public string StudentGradePageMessage { get; private set; }

        public bool HasStudentGroupPageMessage { get; private set; }

        public string StudentGroupPageMessage { get; private set; }

        public bool HasStudentPageMessage { get; private set; }

        public string StudentPageMessage { get; private set; }
    }
}
