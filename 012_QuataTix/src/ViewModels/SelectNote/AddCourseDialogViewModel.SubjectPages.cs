/*
 * Three page view models for the add-course dialog: picking an existing subject of a user group,
 * typing a new subject name with suggestions, and choosing among subjects that share a name. They
 * never call each other. Each receives callbacks from the outer dialog (showConfirm,
 * createNewSubject, submit, goBack) and hands its result or navigation request back through them.
 * The new-subject page loads suggestion names in the background through the TaskQueue it is given.
 * It signals an event that each suggestion request waits on before reading the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using Prism.Windows.AppModel;
using Windows.ApplicationModel.Search;
using Windows.UI.Xaml.Controls;
using DravoNia.Logging;
using DravoNia.Compat;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        sealed partial class SelectSubjectPageViewModel : IListPageContentViewModel, IGoBackSupport
        {
            public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

            /// <summary>
            /// Builds one group that lists the given subjects. Clicking an item builds a
            /// CourseEntry and awaits showConfirm with it. ToList enumerates subjects once here, so
            /// later changes to that sequence do not show in the list.
            /// </summary>
            public SelectSubjectPageViewModel(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, IProcessState processState, RemoteUserGroup userGroup, string userGroupCode,
                IEnumerable<LocalSubject> subjects, Func<CourseEntry, Task> showConfirm, Action<RemoteUserGroup> createNewSubject, Action goBack)
            {
                _safeCommandFactory = safeCommandFactory;
                _resourceLoader = resourceLoader;
                _processState = processState;
                _userGroup = userGroup;
                _userGroupCode = userGroupCode;
                _showConfirm = showConfirm;
                _goBack = goBack;

                LoadingState = new ProcessState();
                EmptyMessage = new StringViewModel();

                // The header button hands this page's user group to createNewSubject, running
                // under the same processState as the item commands.
                HeaderButtonClickCommand = safeCommandFactory.FromSyncHandler(processState, () => createNewSubject(userGroup));

                ItemGroups = new List<IListItemGroupViewModel>
                {
                    ListItemGroupViewModel.Create(
                        resourceLoader.GetString("Code_ExistingSubjects"),
                        subjects.Select<LocalSubject, IListItemViewModel>(entry => new ListItemViewModel
                        {
                            ItemText = entry.Name,
                            ClickCommand = CreateSelectSubjectCommand(entry, CourseEntryType.OtherTeacherSubject),
                            HasNext = true,
                        }).ToList())
                };
            }

            public void GoBack()
            {
                _goBack();
            }

            public IEnumerable<IListItemGroupViewModel> ItemGroups { get; }
            public ProcessState LoadingState { get; }

            /// <summary>
            /// The page title is the user group's name; the subtitle is left empty.
            /// </summary>
            public string Title => _userGroup.GroupName;
            public string Subtitle => string.Empty;
            public bool HasMessage => true;
            public string Message => _resourceLoader.GetString("Code_SelectSubjectToAdd");
            public IStringViewModel EmptyMessage { get; }
            public bool HasHeaderButton => true;
            public string HeaderButtonText => _resourceLoader.GetString("Code_CreateNewSubject");
            public ICommand HeaderButtonClickCommand { get; }

            /// <summary>
            /// No delete command is offered for items on this page.
            /// </summary>
            public ICommand ItemDeleteCommand => null;

            /// <summary>
            /// Wraps the selection in an async command tied to the shared process state. It builds
            /// the entry from the local subject's RemoteId and Name plus this page's group and
            /// group code.
            /// </summary>
            ICommand CreateSelectSubjectCommand(LocalSubject subject, CourseEntryType entryType)
            {
                return _safeCommandFactory.FromAsyncHandler(_processState, async () =>
                {
                    await _showConfirm(new CourseEntry(
                        entryType,
                        _userGroup,
                        _userGroupCode,
                        new RemoteSubject(subject.RemoteId, subject.Name)));
                });
            }
        }

        /// <summary>
        /// Page for typing a new subject name; the text is handed to submit as is, and name
        /// suggestions are shown while typing.
        /// </summary>
        sealed class NewSubjectPageViewModel : ISuggestionPageViewModel, IGoBackSupport
        {
            readonly CancellationTokenContext _cancellationTokenContext;
            readonly Action _goBack;
            readonly TaskQueue _listExecutor;
            readonly INetworkStatusMonitor _networkStatusMonitor;
            readonly IResourceLoader _resourceLoader;
            readonly Func<string, Task> _submit;
            readonly IAsyncCommand _submitCommand;
            readonly TaskRunner _suggestExecutor;
            readonly AsyncManualResetEvent _suggestionReadiedEvent;
            readonly RemoteUserGroup _userGroup;
            readonly IUserSession _userSession;

            /// <summary>
            /// Null until LoadSuggestionList stores the fetched names; suggestion requests treat
            /// null as "no suggestions".
            /// </summary>
            List<string> _suggestionNames;
            string _text;

            public NewSubjectPageViewModel(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, INetworkStatusMonitor networkStatusMonitor, IUserSession userSession,
                IProcessState processState, RemoteUserGroup userGroup, string text, Func<string, Task> submit, TaskQueue listExecutor, Action goBack)
            {
                _resourceLoader = resourceLoader;
                _networkStatusMonitor = networkStatusMonitor;
                _userSession = userSession;
                _userGroup = userGroup;
                _text = text;
                _submit = submit;
                _listExecutor = listExecutor;
                _goBack = goBack;

                // Submit is enabled only while CanSubmit holds; the Text setter raises
                // CanExecuteChanged so the button follows each edit.
                _submitCommand = safeCommandFactory.FromAsyncHandler(processState, SubmitAsync, CanSubmit);

                _suggestExecutor = new TaskRunner(1);

                // Search Suggestion
                _cancellationTokenContext = new CancellationTokenContext();
                // Stays unset until the suggestion list is stored or its load is canceled, so
                // suggestion requests wait on it instead of reading a list that is not ready.
                _suggestionReadiedEvent = new AsyncManualResetEvent();

                // Loading starts as soon as the page is built, not when the first suggestion is
                // asked for.
                LoadSuggestionList();
            }

            public void GoBack()
            {
                _goBack();
            }

            public string Title => _resourceLoader.GetString("Code_CreateNewSubjectTitle");
            public string Subtitle => _userGroup.GroupName;
            public bool HasMessage => true;
            public string Message => _resourceLoader.GetString("Code_TypeInNewSubjectName");

            public string Text
            {
                get { return _text; }
                set
                {
                    // Same text by ordinal comparison returns early, so no redundant
                    // CanExecuteChanged is raised.
                    if (string.Equals(_text, value, StringComparison.Ordinal))
                        return;

                    _text = value;
                    _submitCommand.RaiseCanExecuteChanged();
                }
            }

            public ICommand SubmitCommand => _submitCommand;

            // ReSharper disable once AsyncVoidMethod
            public async void ProvideSuggestion(SearchBoxSuggestionsRequestedEventArgs args)
            {
                _cancellationTokenContext.Cancel();
                // The query is read before any await, so filtering uses the text at the time of
                // the request.
                var query = Text;
                var request = args.Request;
                // The deferral keeps the Windows search request open across the awaits below; the
                // finally block completes it on every path, including cancellation and errors.
                var deferral = request.GetDeferral();
                try
                {
                    try
                    {
                        using (var source = _cancellationTokenContext.GetTokenProvider())
                        {
                            var ct = source.Token;
                            await _suggestExecutor.RunAsync(async () =>
                            {
                                await _suggestionReadiedEvent.WaitAsync(ct);

                                var suggestions = _suggestionNames;
                                if (suggestions != null)
                                {
                                    // An empty query shows every name; otherwise names are kept by
                                    // case-insensitive prefix in the current culture. For example,
                                    // "ma" keeps "Math" and "MATERIALS" but not "Grammar".
                                    var entries = string.IsNullOrEmpty(query)
                                        ? suggestions
                                        : suggestions.Where(name => name.StartsWith(query, StringComparison.CurrentCultureIgnoreCase)).ToList();
                                    // When nothing matches, nothing is appended and the box shows
                                    // no suggestions.
                                    if (entries.Count > 0)
                                    {
                                        request.SearchSuggestionCollection.AppendQuerySuggestions(entries);
                                    }
                                }

                            }, ct);
                        }
                    }
                    catch (OperationCanceledException) { /* ignored */ }
                    catch (Exception e) { Log.Warn(e); }
                }
                finally
                {
                    deferral.Complete();
                }
            }

            bool CanSubmit()
            {
                // Whitespace-only text such as "  " cannot be submitted, while " Art " can and is
                // passed on untrimmed.
                return !string.IsNullOrWhiteSpace(_text);
            }

            async Task SubmitAsync()
            {
                await _submit(Text);
            }

            void LoadSuggestionList()
            {
                _listExecutor.Post(
                    async ct =>
                    {
                        // The loop has no upper bound: it ends only on a successful fetch (break)
                        // or on cancellation (rethrow or a canceled wait or delay).
                        for (var i = 0;; i++)
                        {
                            // 初期化直後等に呼ばれるとサーバーへ接続できずエラーになるため通信可能になるまで待機するようにする
                            await _networkStatusMonitor.WaitAvailableAsync(ct);

                            try
                            {
                                // Fetches only when no list is stored yet; a stored list is kept
                                // rather than fetched again.
                                _suggestionNames = _suggestionNames ??
                                                   await _userSession.ListSubjectSuggestionNamesAsync(_userGroup.GroupId, ct);

                                // The list is stored before the event is set, so a request woken
                                // by the event sees it as non-null.
                                _suggestionReadiedEvent.Set();
                                break;
                            }
                            catch (OperationCanceledException)
                            {
                                // Cancellation is rethrown to leave the loop at once; any other
                                // failure is logged and retried after the backoff below.
                                throw;
                            }
                            catch (Exception e)
                            {
                                Log.Warn(e);
                            }

                            // The delay is based on the attempt index i, starting at 0 for the
                            // first retry. It takes the same token, so cancellation during a wait
                            // also ends the loop.
                            await ExponentialBackoff.DelayAsync(i, ct);
                        }
                    },
                    args =>
                    {
                        // If the load was canceled, the event is still set so waiting suggestion
                        // requests do not hang. They then find _suggestionNames null and append
                        // nothing.
                        if (args.IsCanceled)
                        {
                            _suggestionReadiedEvent.Set();
                        }
                    });
            }
        }

        sealed partial class ResolveConflictPageViewModel : ISelectItemPageViewModel, IGoBackSupport
        {
            readonly Action _goBack;
            readonly IResourceLoader _resourceLoader;
            readonly RemoteSameNameSubjects _sameNameSubjects;
            readonly RemoteUserGroup _userGroup;

            /// <summary>
            /// Lists the subjects that share the typed name, each as a choice. Subjects of other
            /// teachers take precedence. When Others has any entry, Mine is ignored, and entries
            /// get type OtherTeacherSubject; otherwise Mine is used with type MySubject. Each entry
            /// pairs the conflicting subject's id with the typed subjectName.
            /// </summary>
            public ResolveConflictPageViewModel(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader, IProcessState processState, RemoteUserGroup userGroup, string userGroupCode,
                string subjectName, RemoteSameNameSubjects sameNameSubjects, Action<CourseEntry> submit, Action goBack)
            {
                _resourceLoader = resourceLoader;
                _userGroup = userGroup;
                _sameNameSubjects = sameNameSubjects;
                _goBack = goBack;

                if (sameNameSubjects.Others.Count > 0)
                {
                    Items = sameNameSubjects.Others.Select<RemoteOtherTeachersSubject, IListItemViewModel>(entry => new ListItemViewModel
                    {
                        IsChoice = true,
                        ItemText = CreateItemText(subjectName, entry),
                        ClickCommand = safeCommandFactory.FromSyncHandler(processState,
                            () => submit(new CourseEntry(CourseEntryType.OtherTeacherSubject, userGroup, userGroupCode, new RemoteSubject(entry.SubjectId, subjectName)))),
                    }).ToList();
                }
                else if (sameNameSubjects.Mine.Count > 0)
                {
                    Items = sameNameSubjects.Mine.Select<RemoteMySubject, IListItemViewModel>(entry => new ListItemViewModel
                    {
                        IsChoice = true,
                        ItemText = CreateItemText(subjectName, entry),
                        ClickCommand = safeCommandFactory.FromSyncHandler(processState,
                            () => submit(new CourseEntry(CourseEntryType.MySubject, userGroup, userGroupCode, new RemoteSubject(entry.SubjectId, subjectName)))),
                    }).ToList();
                }
                else
                {
                    // Both lists being empty means there is no conflict to resolve, and the page
                    // refuses to build.
                    throw new ArgumentException();
                }
            }

            public void GoBack()
            {
                _goBack();
            }

            /// <summary>
            /// Title is the only text this page supplies.
            /// </summary>
            public string Title => _resourceLoader.GetString("Code_SelectExistingSubject");
        }
    }
}
