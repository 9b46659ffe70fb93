/*
 * A partial of the course-adding dialog view model that creates a new user group and then moves to
 * the new-subject page. It also declares the private enums and interface the dialog uses to tag
 * entry kinds and pages. The PageIndex member names spell out the route by which each page is
 * reached, so one page kind appears once per route.
 */
namespace QuataTix.Logic.ViewModels.SelectNote
{
    using DravoNia.UI;
    using QuataTix.Logic.Interfaces;
    using QuataTix.Logic.Models.Local.Views;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.ViewModels.Common;
    using QuataTix.Logic.ViewModels.Controls;
    using QuataTix.Logic.ViewModels.Repository;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        /// <summary>
        /// Asks for a group name with the shared name dialog, which starts empty and is capped at
        /// 255 characters. Only a confirmed dialog creates a group.
        /// </summary>
        private async Task AddUserGroupAsync(CancellationToken ct)
        {
            var ret = await this._groupNameDialogViewModel.ShowDialogAsync(string.Empty, false, false, 255);
            if (ret)
            {
                RemoteUserGroupEx group;
                // The progress scope covers only reading the name and the remote create call. It
                // is disposed before the confirmation message appears.
                using (this.ShowProgressState.BeginProcessing())
                {
                    var name = this._groupNameDialogViewModel.Text;
                    group = await this._userSession.CreateUserGroupAsync(name, ct);
                }

                // A null result from CreateUserGroupAsync ends the method without a message or
                // navigation.
                if (group != null)
                {
                    var buttons = new List<QuataTix.Logic.Services.IDialogCommand>();
                    buttons.Add(new QuataTix.Logic.Services.ResourceDialogCommand () { Id = true, Label = new QuataTix.Logic.Services.ResourceStringResolver("Code_Next") });
                    await
                        this._messageDialogService.ShowResourceAsync(
                            new QuataTix.Logic.Services.ResourceStringResolver(
                                "Code_GroupCreatedFormat",
                                new[]
                                {
                                    group.GroupName
                                }), buttons);
                    // The group's own Code is passed along with the group, and the third argument
                    // is empty, so the new-subject page opens tagged as reached from the
                    // user-group page.
                    this.ShowNewSubjectPageFromSelectUserGroupPage(group, group.Code, string.Empty);
                }
            }
        }

        private enum CourseEntryType
        {
            NewSubject,
            MySubject,
            OtherTeacherSubject,
        }

        private interface IGoBackSupport
        {
            void GoBack();
        }

        /// <summary>
        /// Confirm has three variants and ResolveConflict has two, one per preceding route.
        /// </summary>
        private enum PageIndex
        {
            SelectUserGroup,
            SelectSubject,
            NewSubject_FromSelectSubject,
            NewSubject_FromSelectUserGroup,
            ResolveConflict_FromNewSubject_FromSelectSubject,
            ResolveConflict_FromNewSubject_FromSelectUserGroup,
            Confirm_FromSelectSubject,
            Confirm_FromNewSubject_FromSelectSubject,
            Confirm_FromNewSubject_FromSelectUserGroup,
            Confirm_FromResolveConflict_FromNewSubject_FromSelectSubject,
            Confirm_FromResolveConflict_FromNewSubject_FromSelectUserGroup,
        }
    }
}
