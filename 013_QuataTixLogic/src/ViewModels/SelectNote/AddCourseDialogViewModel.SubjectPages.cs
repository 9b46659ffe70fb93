/*
 * Provides the pages of the add-course dialog: deleting a user group, picking an existing subject,
 * and naming a new subject with suggestions. The delete action asks for confirmation, calls the
 * user session while the progress state is active, then ends editing and reloads the group list.
 * The subject list page turns each subject into a clickable item that builds a CourseEntry and
 * passes it to the confirm callback. Its header button hands off to the create-new-subject
 * callback. The new-subject page loads subject names once through a shared serial executor and
 * filters them by prefix for search box suggestions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DravoNia.UI;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Session;
using QuataTix.Logic.Models.Local.Views;
using System.Collections;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;
using Windows.UI.Xaml.Controls;
using Windows.Foundation;
using QuataTix.Logic.Services;
using QuataTix.Logic.Models.Remote.Exceptions;
using QuataTix.Logic.Services.Sessions;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>,
                                                           IAddCourseDialogViewModel,
                                                           IListPageNavigationDialogViewModel
    {
        private sealed partial class SelectUserGroupPageViewModel : BindableBase,
                                                                    ISelectUserGroupPageViewModel
        {
            /// <summary>
            /// Returns without prompting when nothing is selected. After the user confirms, the
            /// group is deleted by its id, editing ends and the group list is reloaded.
            /// </summary>
            public async Task DeleteSelectedAsync()
            {
                var selectedGroup = GetSelected();
                if(selectedGroup==null) return;

                var select = await _messageDialogService.ShowResourceAsync(
                    new ResourceStringResolver("Code_ConfirmDeleteUserGroup"),
                    new StaticStringProvider(selectedGroup.Tag.GroupName),
                    new[]{
                        new ResourceDialogCommand{
                            // The cancel command carries false and the delete command carries
                            // true, so the result can be cast to bool below.
                            Id = false,
                            Label = new ResourceStringResolver("Code_Cancel"),
                            CommandType = DialogCommandType.Cancel,
                        },
                        new ResourceDialogCommand{
                            Id = true,
                            Label = new ResourceStringResolver("Code_Delete"),
                        },
                    });
                // A null result or the false id of Cancel both return without deleting anything.
                if(select==null || !(bool)select) return;

                // The using block ends the progress state even if the deletion throws. In that
                // case the exception propagates, so EndEdit and the reload are skipped.
                using(_showProgressState.BeginProcessing()){
                    await _userSession.DeleteUserGroupAsync(selectedGroup.Tag.GroupId);
                }
                
                EndEdit();
                _itemGroups.LoadItems();
            }
        }

        /// <summary>
        /// Lists the existing subjects of one user group. Clicking a subject sends a CourseEntry to
        /// the confirm callback, and the header button opens new-subject creation for the same
        /// group.
        /// </summary>
        private sealed class SelectSubjectPageViewModel : IListPageContentViewModel, IGoBackSupport
        {
            private readonly ISafeCommandFactory _safeCommandFactory;
            private readonly IResourceLoader _resourceLoader;
            private readonly IProcessState _processState;
            private readonly RemoteUserGroup _userGroup;
            private readonly string _userGroupCode;
            private readonly Func<CourseEntry, Task> _showConfirm;
            private readonly Action _goBack;
            public SelectSubjectPageViewModel(
                ISafeCommandFactory safeCommandFactory,
                IResourceLoader resourceLoader,
                IProcessState processState,
                RemoteUserGroup userGroup,
                string userGroupCode,
                IEnumerable<LocalSubject> subjects,
                Func<CourseEntry,Task> showConfirm,
                Action<RemoteUserGroup> createNewSubject,
                Action goBack)
            {
                _safeCommandFactory = safeCommandFactory;
                _resourceLoader = resourceLoader;
                _processState = processState;
                _userGroup = userGroup;
                _userGroupCode = userGroupCode;
                _showConfirm = showConfirm;
                _goBack = goBack;

                // LoadingState is a fresh instance owned by the page, while commands run under the
                // processState passed in.
                this.LoadingState = new ProcessState();
                this.EmptyMessage = new StringViewModel();
                this.IsSelecting = BooleanViewModel.FalseValue;

                // The handler runs under the shared processState, passing along the group this
                // page was built for.
                this.HeaderButtonClickCommand = safeCommandFactory.FromSyncHandler(
                    processState,
                    ()=>{
                        createNewSubject(userGroup);
                    });

                // Holds a single group whose items are built once here, so the subjects sequence
                // is enumerated only at construction and later changes to it do not appear. Every
                // item uses OtherTeacherSubject as its entry type.
                this.ItemGroups=new[]{
                    ListItemGroupViewModel.Create(
                        resourceLoader.GetString("Code_ExistingSubjects"),
                        subjects
                            .Select(entry=>new ListItemViewModel{
                                ItemText = entry.Name,
                                ClickCommand = CreateSelectSubjectCommand(entry,CourseEntryType.OtherTeacherSubject),
                                HasNext = true,
                            })
                            .ToList<IListItemViewModel>())
                };
            }
            /// <summary>
            /// Each command captures its own subject. A RemoteSubject is rebuilt from the local
            /// subject's RemoteId and Name together with this page's group and group code.
            /// </summary>
            private System.Windows.Input.ICommand CreateSelectSubjectCommand(LocalSubject subject,CourseEntryType entryType){
                return _safeCommandFactory.FromAsyncHandler(
                    _processState,
                    async ()=>{
                        await _showConfirm(
                            new CourseEntry(
                                entryType,
                                _userGroup,
                                _userGroupCode,
                                new RemoteSubject(subject.RemoteId,subject.Name)));
                    });
            }
            public IEnumerable<IListItemGroupViewModel> ItemGroups{get;}
            public DravoNia.Foundation.ProcessState LoadingState{get;}
            /// <summary>
            /// The group name serves as the title, and the subtitle stays empty.
            /// </summary>
            public string Title
            {
                get { return _userGroup.GroupName; }
            }
            public string Subtitle
            {
                get { return String.Empty; }
            }
            public bool HasMessage
            {
                get { return true; }
            }
            public string Message
            {
                get { return _resourceLoader.GetString("Code_SelectSubjectToAdd"); }
            }
            public IStringViewModel EmptyMessage{get;}
            public IBooleanViewModel IsSelecting{get;}
            public bool HasHeaderButton
            {
                get { return true; }
            }
            public string HeaderButtonText
            {
                get { return _resourceLoader.GetString("Code_CreateNewSubject"); }
            }
            public System.Windows.Input.ICommand HeaderButtonClickCommand{get;}

            public void GoBack()
            {
                _goBack();
            }
        }
        private sealed partial class NewSubjectPageViewModel : ISuggestionPageViewModel,
                                                               IGoBackSupport
        {
            /// <summary>
            /// Lets the user type a new subject name, offering existing subject names as
            /// suggestions; Submit passes the current text to the submit callback.
            /// </summary>
            private readonly IResourceLoader _resourceLoader;
            private readonly Services.INetworkStatusMonitor _networkStatusMonitor;
            private readonly IUserSession _userSession;
            private readonly RemoteUserGroup _userGroup;
            private readonly Func<string,Task> _submit;
            /// <summary>
            /// Supplied by the caller and shared, so the name loading is serialized with the
            /// caller's other work on it.
            /// </summary>
            private readonly SerialExecutor _listExecutor;
            private readonly Action _goBack;
            /// <summary>
            /// Owned by this page and used only for suggestion requests, so a new request can
            /// cancel the previous one.
            /// </summary>
            private readonly SerialExecutor _suggestExecutor;
            private readonly IAsyncCommand _submitCommand;
            private string _text;
            /// <summary>
            /// Set once loading finishes, fails or is cancelled, so suggestion requests waiting on
            /// it never hang.
            /// </summary>
            private readonly AsyncManualResetEvent _suggestionReadiedEvent;
            /// <summary>
            /// Stays null until loading succeeds; after a failure it remains null and no
            /// suggestions are shown.
            /// </summary>
            private List<string> _suggestionNames;
            public NewSubjectPageViewModel(
                ISafeCommandFactory safeCommandFactory,
                IResourceLoader resourceLoader,
                Services.INetworkStatusMonitor networkStatusMonitor,
                IUserSession userSession,
                IProcessState processState,
                RemoteUserGroup userGroup,
                string text,
                Func<string,Task> submit,
                SerialExecutor listExecutor,
                Action goBack)
            {
                _resourceLoader = resourceLoader;
                _networkStatusMonitor = networkStatusMonitor;
                _userSession = userSession;
                _userGroup = userGroup;
                _text = text;
                _submit = submit;
                _listExecutor = listExecutor;
                _goBack = goBack;
                // Submit is enabled only while CanSubmit holds, re-evaluated whenever Text
                // changes.
                _submitCommand = safeCommandFactory.FromAsyncHandler(processState,SubmitAsync,CanSubmit);
                _suggestExecutor = new SerialExecutor();
                _suggestionReadiedEvent = new AsyncManualResetEvent();
                // Fire-and-forget: the constructor returns before the names arrive, and requests
                // made meanwhile wait on the event.
                this.LoadSuggestionList();
            }
            private bool CanSubmit()
            {
                // For example, an empty text or "   " keeps the submit command disabled.
                return !String.IsNullOrWhiteSpace(_text);
            }
            private async Task SubmitAsync()
            {
                await _submit(this.Text);
            }
            public string Title
            {
                get { return _resourceLoader.GetString("Code_CreateNewSubjectTitle"); }
            }
            public string Subtitle
            {
                get { return _userGroup.GroupName; }
            }
            public bool HasMessage
            {
                get { return true; }
            }
            public string Message
            {
                get { return _resourceLoader.GetString("Code_TypeInNewSubjectName"); }
            }
            public string Text
            {
                get { return _text; }
                set
                {
                    // Skipping equal values avoids raising CanExecuteChanged when nothing changed.
                    if(String.Equals(_text,value)) return;
                    _text = value;
                    _submitCommand.RaiseCanExecuteChanged();
                }
            }
            public System.Windows.Input.ICommand SubmitCommand
            {
                get { return _submitCommand; }
            }
            /// <summary>
            /// async void: failures are logged here and release waiting suggestion requests.
            /// </summary>
            private async void LoadSuggestionList()
            {
                try{
                    await _listExecutor.RunAsync(async ct=>{
                        // Names are trimmed and blanks dropped, so " Math " becomes "Math" and "
                        // " is removed.
                        _suggestionNames = (await _userSession.GetSubjectNamesAsync())
                                                              .Select(name => name.Trim())
                                                              .Where(name => !String.IsNullOrEmpty(name))
                                                              .ToList();
                        // Set after the list is assigned, so waiters always see the loaded names.
                        _suggestionReadiedEvent.Set();
                    });
                }catch(OperationCanceledException){
                    // Cancellation still releases waiters, which then find a null list.
                    _suggestionReadiedEvent.Set();
                }catch(Exception ex){
                    Log.Warn(ex);
                    _suggestionReadiedEvent.Set();
                }
            }
            /// <summary>
            /// Each call cancels any earlier pending request and filters by the bound Text rather
            /// than by the search box's own query.
            /// </summary>
            public async void ProvideSuggestion(SearchBoxSuggestionsRequestedEventArgs args)
            {
                _suggestExecutor.CancelAll();
                // Captured before awaiting, so a later change to Text does not affect this
                // request.
                var query = this.Text;
                var request = args.Request;
                // NOTE: Windows Phoneでは、SuggestionCollection.AppendQuerySuggestionsを呼ぶと
                //       deferralを完了するまでSuggestionが表示されない。
                var deferral = request.GetDeferral();
                try{
                    var collection = request.SearchSuggestionCollection;
                    await _suggestExecutor.RunAsync(async ct=>{
                        await _suggestionReadiedEvent.WaitAsync(ct);
                        var suggestionNames = _suggestionNames;
                        // A null list means loading failed or was cancelled, so nothing is
                        // appended.
                        if(suggestionNames==null) return;
                        // An empty query offers every name. Otherwise the prefix match ignores
                        // case in the current culture, so "ma" matches "Math" and "MARKETING" but
                        // not "Drama".
                        var list =
                            String.IsNullOrEmpty(query)
                                ? suggestionNames
                                : suggestionNames.Where(name => name.StartsWith(query,System.StringComparison.CurrentCultureIgnoreCase))
                                                 .ToList();
                        // An empty result appends nothing to the collection.
                        if(list.Count > 0){
                            collection.AppendQuerySuggestions(list);
                        }
                    });
                }catch(OperationCanceledException){
                    // do nothing
                }catch(Exception ex){
                    Log.Warn(ex);
                }finally{
                    // Completed in every path, including cancellation and errors, so the request
                    // is never left pending.
                    deferral.Complete();
                }
            }
            public void GoBack()
            {
            	// Navigation back is left entirely to the callback supplied by the dialog.
            	_goBack();
            }
        }
    }
}
