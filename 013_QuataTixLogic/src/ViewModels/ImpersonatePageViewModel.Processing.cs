/*
 * Runs the work that the view model's executors carry out for a grade → group → student → confirm
 * wizard. It loads the list for each step, impersonates the chosen student, handles the teacher
 * password path, and covers sign-out, reset and network recovery. Each list loader clears its
 * page's message and asks the impersonate service for data. It sets a localized message when the
 * result is null or empty. Reload methods null the cached lists and reload only while their page
 * is showing. Page moves go through PageIndex, whose setter starts loading the new page's list
 * when it is not cached.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class ImpersonatePageViewModel
    {
        #region StudentGradePage

        /// <summary>
        /// StudentGrades is replaced with the service result even when that result is null or
        /// empty, so no older grades stay on screen. A null or zero-count result sets the
        /// not-registered message.
        /// </summary>
        private async Task LoadStudentGradesAsync(CancellationToken cancellationToken)
        {
            this.HasStudentGradePageMessage = false;
            this.StudentGradePageMessage = string.Empty;

            var studentGrades = await this._impersonateService.ListGradeUserGoupAsync(cancellationToken);
            this.StudentGrades = studentGrades;
            if (studentGrades == null || studentGrades.Count <= 0)
            {
                this.StudentGradePageMessage = this._resourceLoader.GetString("Code_GradeNotRegistered");
                this.HasStudentGradePageMessage = true;
            }
        }

        #region ShowStudentGradePage

        private void ShowStudentGradePage(CancellationToken cancellationToken)
        {
            this.PageIndex = PageIndexStudentGradeList;
        }

        #endregion

        #region ReloadStudentPage

        /// <summary>
        /// Only acts while the grade page is showing. Nulling StudentGrades first empties the list
        /// in the view while LoadStudentGrades runs the new request.
        /// </summary>
        private void ReloadStudentGradePage(CancellationToken cancellatinToken)
        {
            if (this.PageIndex != PageIndexStudentGradeList) return;

            this.StudentGrades = null;
            this.LoadStudentGrades();
        }

        #endregion

        #endregion

        #region StudentGroupPage

        /// <summary>
        /// Groups come from the grade entry whose Value equals SelectedStudentGrade, so the grades
        /// are fetched again when a reload has nulled them. If no entry matches, StudentGroups
        /// keeps its current value. The message appears only when that value is null or empty.
        /// </summary>
        private async Task LoadStudentGroupsAsync(CancellationToken cancellationToken)
        {
            this.HasStudentGroupPageMessage = false;
            this.StudentGroupPageMessage = string.Empty;

            if (this.StudentGrades == null)
            {
                var studentGrades = await this._impersonateService.ListGradeUserGoupAsync(cancellationToken);
                this.StudentGrades = studentGrades;
            }

            var entry = this.StudentGrades.FirstOrDefault(e => e.Value == this.SelectedStudentGrade);
            if (entry != null)
            {
                this.StudentGroups = entry.UserGroups;
            }
            if (this.StudentGroups == null || !this.StudentGroups.Any())
            {
                this.StudentGroupPageMessage = this._resourceLoader.GetString("Code_UserGroupNotRegistered");
                this.HasStudentGroupPageMessage = true;
            }
        }

        #region ShowStudentGroupPage

        private void ShowStudentGroupPage(CancellationToken cancellationToken)
        {
            if (this.SelectedStudentGrade == null) return;
            this.PageIndex = PageIndexStudentGroupList;
        }

        #endregion

        #region ReloadStudentGroupsPage

        /// <summary>
        /// Clearing both lists makes LoadStudentGroupsAsync fetch the grades again and take the
        /// groups from the new entry for the selected grade. Without this it would reuse the groups
        /// cached when the grade was selected.
        /// </summary>
        private void ReloadStudentGroupsPage(CancellationToken cancellatinToken)
        {
            if (this.PageIndex != PageIndexStudentGroupList || this.SelectedStudentGrade == null) return;

            this.StudentGrades = null;
            this.StudentGroups = null;
            this.LoadStudentGroups();
        }

        #endregion

        #endregion

        #region StudentPage

        /// <summary>
        /// Lists the members of the given group by its GroupId. The result is stored even when
        /// empty, and a null or empty result shows the not-registered message.
        /// </summary>
        private async Task LoadStudentsAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            this.HasStudentPageMessage = false;
            this.StudentPageMessage = string.Empty;

            this.Students = await this._impersonateService.ListUsersInGroupAsync(userGroup.GroupId, cancellationToken);
            if (this.Students == null || !this.Students.Any())
            {
                this.StudentPageMessage = this._resourceLoader.GetString("Code_StudentNotRegistered");
                this.HasStudentPageMessage = true;
            }
        }

        #region ShowStudentPage

        private void ShowStudentPage(CancellationToken cancellationToken)
        {
            if (this.SelectedStudentGrade == null ||
                this.SelectedStudentGroup == null) return;

            this.PageIndex = PageIndexStudentList;
        }

        #endregion

        #region ReloadStudentPage

        /// <summary>
        /// Needs a selected group because the reload fetches by that group's id.
        /// </summary>
        private void ReloadStudentPage(CancellationToken cancellatinToken)
        {
            if (this.PageIndex != PageIndexStudentList ||
                this.SelectedStudentGroup == null) return;

            this.Students = null;
            this.LoadStudents(this.SelectedStudentGroup);
        }

        #endregion

        #endregion

        #region ImpersonateAsStudent

        /// <summary>
        /// Runs only on the confirm page with a student chosen. The confirmation text joins the
        /// formatted grade, the group name and the student name with single spaces. After the user
        /// confirms, the history is cleared before navigating to Desktop, so back cannot return to
        /// this wizard. The using block ends the progress state even when impersonation throws.
        /// </summary>
        private async Task ImpersonateAsStudentAsync(CancellationToken cancellationToken)
        {
            if (this.PageIndex == PageIndexStudentLogIn &&
                this.SelectedStudent != null)
            {
                StringBuilder builder = new StringBuilder()
                    .Append(GradeFormatter.Format(_resourceLoader, this.SelectedStudentGrade, false)).Append(" ")
                    .Append(this.SelectedStudentGroup.GroupName).Append(" ")
                    .Append(this.SelectedStudent.Name);
                var content = builder.ToString();

                if (await this._quickLoginConfirmDialogViewModel.ShowAsync(
                    content, this._resourceLoader.GetString("Code_ConfirmQuickLogin")))
                {
                    using (this._showProgressState.BeginProcessing())
                    {
                        await this._impersonateService.ImpersonateAsync(
                            this.SelectedStudent.Id, null, cancellationToken);
                        this._navigationService.ClearHistory();
                        this._navigationService.Navigate("Desktop", null);
                    }
                }
            }
        }

        #endregion

        #region TeacherPage

        /// <summary>
        /// Asks for the teacher password, reads it, then sets the dialog's Text to null so the
        /// entry does not stay on the dialog model. Validation runs under the progress state. If it
        /// throws, the teacher quick-login dialog is never opened; otherwise that dialog receives
        /// the password.
        /// </summary>
        private async Task ListTeachersAsync(CancellationToken cancellationToken)
        {
            if (await this._queryTeacherPasswordDialogViewModel.ShowDialogAsync(string.Empty, true, false, 0))
            {
                var passwordText = this._queryTeacherPasswordDialogViewModel.Text;
                this._queryTeacherPasswordDialogViewModel.Text = null;
                using (this._showProgressState.BeginProcessing())
                {
                    await this._impersonateService.ValidateTeacherPasswordAsync(passwordText, cancellationToken);
                }
                await this._teacherQuickLoginDialogViewModel.ShowAsync(passwordText);
            }
        }

        #endregion

        #region AutoSignOut

        /// <summary>
        /// Holds both process states while signing out. It then clears history and goes to
        /// AutoSignIn when quick-login settings are stored, or to SignIn when
        /// GetQuickLoginSettrings returns null.
        /// </summary>
        private async Task SignOutAsync(CancellationToken cancellationToken)
        {
            using (this._showProgressState.BeginProcessing())
            using (this._processState.BeginProcessing())
            {
                await this._impersonateService.SignOutAsync();
                this._navigationService.ClearHistory();
                this._navigationService.Navigate(this._quickLoginSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
            }
        }

        private void Reset(CancellationToken cancellationToken)
        {
            using (this._showProgressState.BeginProcessing())
            using (this._processState.BeginProcessing())
            {
                this._navigationService.ClearHistory();
                this._navigationService.Navigate("Reset", null);
            }
        }

        /// <summary>
        /// Acts only when the offline state actually changes. Coming back online wipes every
        /// selection and list and returns to page 0. When already on page 0, the PageIndex setter
        /// sees no change and skips OnPageIndexChanged, so it is called directly to start the grade
        /// load. Going offline only sets IsOffline, which refreshes the page commands.
        /// </summary>
        private void UpdateNetworkStatus(bool isAvairable, CancellationToken cancellationToken)
        {
            if (isAvairable)
            {
                if (!this.IsOffline) return;
                using (this._showProgressState.BeginProcessing())
                using (this._processState.BeginProcessing())
                {
                    this.SelectedStudentGrade = null;
                    this.SelectedStudentGroup = null;
                    this.SelectedStudent = null;
                    this.StudentGrades = null;
                    this.StudentGroups = null;
                    this.Students = null;

                    if (this.PageIndex == PageIndexStudentGradeList)
                    {
                        this.OnPageIndexChanged();
                    }
                    else
                    {
                        this.PageIndex = PageIndexStudentGradeList;
                    }

                    this.IsOffline = false;
                }
            }
            else
            {
                if (this.IsOffline) return;
                this.IsOffline = true;
            }
        }
        #endregion

        #region PageMoving

        /// <summary>
        /// Moves one page after checking CanGoForword or CanGoBack. For example, on page 1 with a
        /// grade and group chosen, forward sets 2, and the setter loads students if none are
        /// cached.
        /// </summary>
        private void GoForword(CancellationToken cancellationToken)
        {
            if (!this.CanGoForword) return;
            this.PageIndex++;
        }

        private void GoBack(CancellationToken cancellationToken)
        {
            if (!this.CanGoBack) return;
            this.PageIndex--;
        }

        #endregion
    }
}
