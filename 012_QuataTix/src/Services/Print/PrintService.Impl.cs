/*
 * Keeps a stack of print callbacks and listens for the platform's print-task request only while
 * that stack holds at least one callback. When a print task is requested, the most recently pushed
 * callback is asked to begin printing on the UI thread and wrapped in a PrintScene held by a
 * per-task PrintSceneHost. The same step adds custom options for layout adjusting, print range and
 * page selection. Option changes are parsed and forwarded to the scene on the UI thread, and
 * previewing, progress, submitting and completion are published through the PrintTaskEvent.
 * Completion detaches every task handler and disposes the scene, and errors go to the exception
 * handling service on the UI thread.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix;
using Prism.Events;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Text;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Graphics.Printing.OptionDetails;

namespace QuataTix.Services.Print
{
    public sealed partial class PrintService : IPrintService, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose so that later calls return at once.
        /// </summary>
        private bool _isDisposed;
        private readonly IResourceLoader _resourceLoader;
        private readonly IAppPackageInformationService _packageInformationService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        /// <summary>
        /// Ordered set of pushed callbacks; its empty and non-empty transitions decide whether the
        /// print request handler is attached.
        /// </summary>
        private readonly PrintCallbackStack _callbackStack;
        /// <summary>
        /// Manager the request handler is attached to; it is null whenever no handler is attached,
        /// which UnregisterPrintRequestHandler checks.
        /// </summary>
        private Windows.Graphics.Printing.PrintManager _manager;
        private readonly QuataTix.Events.Print.PrintTaskEvent _printTaskEvent;

        /// <summary>
        /// Subscribes to the stack's emptiness change before any push can happen, so the first
        /// PushCallback attaches the request handler; the handler is not attached here because the
        /// stack starts empty.
        /// </summary>
        public PrintService(IEventAggregator eventAggregator, IResourceLoader resourceLoader, IAppPackageInformationService packageInformationService, IExceptionHandlingService exceptionHandlingService)
        {
            _resourceLoader = resourceLoader;
            _packageInformationService = packageInformationService;
            _exceptionHandlingService = exceptionHandlingService;
            _callbackStack = new PrintCallbackStack();
            _callbackStack.IsEmptyChanged += CallbackStackIsEmptyChanged;
            _printTaskEvent = eventAggregator.GetEvent<QuataTix.Events.Print.PrintTaskEvent>();
        }

        /// <summary>
        /// Runs only when emptiness really flips: the first push (empty to non-empty) registers,
        /// and disposing the last remaining token unregisters.
        /// </summary>
        private void CallbackStackIsEmptyChanged(object sender, EventArgs e)
        {
            if (_callbackStack.IsEmptry)
            {
                UnregisterPrintRequestHandler();
            }
            else
            {
                RegisterPrintRequestHandler();
            }
        }

        private void RegisterPrintRequestHandler()
        {
            // Detaching first means repeated registration never leaves two subscriptions on a
            // manager.
            UnregisterPrintRequestHandler();
            _manager = Windows.Graphics.Printing.PrintManager.GetForCurrentView();
            _manager.PrintTaskRequested += _manager_PrintTaskRequested;
        }

        private void UnregisterPrintRequestHandler()
        {
            // With nothing attached there is nothing to remove; clearing _manager below makes a
            // second call return here.
            if (_manager == null)
            {
                return;
            }
            _manager.PrintTaskRequested -= _manager_PrintTaskRequested;
            _manager = null;
        }

        /// <summary>
        /// Follows the stack's emptiness, which until Dispose also matches whether the request
        /// handler is attached.
        /// </summary>
        public bool IsEnabled
        {
            get { return !_callbackStack.IsEmptry; }
        }

        /// <summary>
        /// The returned token removes this exact entry when disposed, even if it is not on top; the
        /// top live entry is the one printed.
        /// </summary>
        public IDisposable PushCallback(IPrintCallback callback)
        {
            return _callbackStack.Push(callback);
        }

        private void _manager_PrintTaskRequested(PrintManager sender, PrintTaskRequestedEventArgs args)
        {
            // Covers only the creation of the task; the source-requested lambda below has its own
            // handling because it runs later and asynchronously.
            try
            {
                var displayName = _packageInformationService.GetAppDisplayName();

                // The task name is the app display name, a space, and the current time formatted
                // by DateTimeFormatHelper under the current UI culture.
                var name = string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0} {1}", displayName, DateTimeFormatHelper.ToDateTimeString(DateTimeOffset.Now));

                // Declared before assignment so the lambda and the handlers inside it can capture
                // the task.
                PrintTask printTask = null;
                printTask = args.Request.CreatePrintTask(name, async sourceRequestedArgs =>
                {
                    // The deferral keeps the source request open across the awaits below; the
                    // finally completes it on success and on failure.
                    var deferral = sourceRequestedArgs.GetDeferral();

                    try
                    {
                        // Shared by the option, progress and completion handlers; until SetScene
                        // runs on the UI thread, its setters do nothing and its counts read 0.
                        var sceneHost = new PrintSceneHost();

                        TypedEventHandler<PrintTaskOptionDetails, PrintTaskOptionChangedEventArgs> optionChangedHandler = async (details, eventArgs) =>
                        {
                            try
                            {
                                // OptionId is an object; ids that are not strings, or are empty,
                                // are ignored, as are ids matching none of the three custom
                                // options.
                                var optionId = eventArgs.OptionId as string;
                                if (string.IsNullOrEmpty(optionId))
                                {
                                    return;
                                }

                                if (optionId == "ContentLayoutAdjusting")
                                {
                                    // The value is the item id added below ("On" or "Off"), passed
                                    // as text to the parser.
                                    var value = details.Options[optionId].Value.ToString();
                                    var isContentLayoutAdjusting = PrintCustomOptionDefine.ContentLayoutAdjusting.Parse(value);
                                    await UIThreadDispatcher.RunAsync(() =>
                                    {
                                        sceneHost.SetContentLayoutAdjusting(isContentLayoutAdjusting);
                                    });
                                }
                                else if (optionId == "PrintRange")
                                {
                                    var value = details.Options[optionId].Value.ToString();
                                    var range = PrintCustomOptionDefine.PrintRange.Parse(value);
                                    // The page selection text box is shown only for SelectRange;
                                    // picking any other range hides it again.
                                    switch (range)
                                    {
                                        case PrintRange.SelectRange:
                                            details.DisplayedOptions.Add("PageSelection");
                                            break;
                                        default:
                                            details.DisplayedOptions.Remove("PageSelection");
                                            break;
                                    }

                                    await UIThreadDispatcher.RunAsync(() =>
                                    {
                                        sceneHost.SetPrintRange(range);
                                    });
                                }
                                else if (optionId == "PageSelection")
                                {
                                    var value = details.Options[optionId].Value.ToString();
                                    var textOption = details.Options[optionId];
                                    // Malformed text shows a localized error and returns, so the
                                    // scene keeps its previous selection.
                                    if (!PrintCustomOptionDefine.PageSelection.Validate(value))
                                    {
                                        textOption.ErrorText = _resourceLoader.GetString("Code_PrintInvalidPageRangeInput");
                                        return;
                                    }

                                    // Read so the parser can check the typed pages against the
                                    // document length; it is 0 while no scene is set.
                                    var totalPageCount = sceneHost.TotalPageCount;
                                    // Clears any earlier error before parsing; a parse failure
                                    // below writes its own message instead.
                                    textOption.ErrorText = string.Empty;
                                    try
                                    {
                                        var selection = PrintCustomOptionDefine.PageSelection.Parse(value, totalPageCount, _resourceLoader);
                                        await UIThreadDispatcher.RunAsync(() =>
                                        {
                                            sceneHost.SetPageSelection(selection);
                                        });
                                    }
                                    catch (InvalidPrintPageRangeException ex)
                                    {
                                        // Out-of-range input is shown on the option itself rather
                                        // than passed to HandleException, and the selection stays
                                        // unchanged.
                                        textOption.ErrorText = ex.Message;
                                        return;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                HandleException(ex);
                            }
                        };
                        // Details for this task; the option handler is attached here and detached
                        // again on completion.
                        var details = PrintTaskOptionDetails.GetFromPrintTaskOptions(printTask.Options);
                        details.OptionChanged += optionChangedHandler;

                        TypedEventHandler<PrintTask, object> previewingHandler = new TypedEventHandler<PrintTask, object>
                            (PrintTaskPreviewing);
                        printTask.Previewing += previewingHandler;


                        // Publishes Printing with the scene's print page count and the page count
                        // from the event, cast from uint to int.
                        TypedEventHandler<PrintTask, PrintTaskProgressingEventArgs>
                            progressingHandler = delegate(PrintTask task, PrintTaskProgressingEventArgs eventArgs)
                            {
                                _printTaskEvent.Publish(new Events.Print.PrintTaskEventPayload(Events.Print.PrintTaskState.Printing, sceneHost.PrintingPageCount, (int)eventArgs.DocumentPageCount));
                            };
                        printTask.Progressing += progressingHandler;

                        TypedEventHandler<PrintTask, object>
                            submittingHandler = delegate(PrintTask task, object o)
                            {
                                // Submitting reports the same state with 0 as the second count,
                                // since this event carries no page count.
                                _printTaskEvent.Publish(new Events.Print.PrintTaskEventPayload(Events.Print.PrintTaskState.Printing, sceneHost.PrintingPageCount, 0));
                            };
                        printTask.Submitting += submittingHandler;
                        // Declared as null first so the delegate can refer to itself and
                        // unsubscribe below.
                        TypedEventHandler<PrintTask, PrintTaskCompletedEventArgs>
                            completedHandler = null;
                        completedHandler = async delegate (PrintTask task, PrintTaskCompletedEventArgs completedArgs)
                        {
                            // Detaches all five handlers so the task and its options no longer
                            // reach the host or these closures after completion.
                            details.OptionChanged -= optionChangedHandler;
                            printTask.Previewing -= previewingHandler;
                            printTask.Progressing -= progressingHandler;
                            printTask.Submitting -= submittingHandler;
                            printTask.Completed -= completedHandler;

                            // Publishing Deactive and disposing the scene both happen on the UI
                            // thread, where the scene was created.
                            await UIThreadDispatcher.RunAsync(() =>
                            {
                                _printTaskEvent.Publish(new Events.Print.PrintTaskEventPayload(Events.Print.PrintTaskState.Deactive, 0, 0));
                                // Every finished task disposes its scene, which ends the callback's
                                // printing.
                                sceneHost.Complete();
                            });
                        };
                        printTask.Completed += completedHandler;

                        // Lets the source-requested lambda wait until the UI-thread setup has
                        // finished; the finally sets it on every path, so the wait cannot hang on
                        // a failure.
                        var readyEvent = new DravoNia.Foundation.AsyncManualResetEvent();
                        await UIThreadDispatcher.RunAsync(() =>
                        {
                            try
                            {
                                IPrintCallback callback;
                                // TryPeek fails only when the stack is empty; then no source is
                                // set and no options are added.
                                if (_callbackStack.TryPeek(out callback))
                                {
                                    // A callback with nothing to print throws PrintNoItemException
                                    // here, before any scene or source is made.
                                    callback.OnBeginPrinting();
                                    // The scene is handed to the host before its source is given
                                    // to the platform, so option changes that follow find it in
                                    // place.
                                    var scene = new PrintScene(_exceptionHandlingService, callback);
                                    sceneHost.SetScene(scene);
                                    sourceRequestedArgs.SetSource(scene.Source);

                                    var set = PrintTaskOptionDetails.GetFromPrintTaskOptions(printTask.Options);
                                    var displayedOptions = set.DisplayedOptions;
                                    // NUp is added only if missing, so the list does not get a
                                    // duplicate entry.
                                    if (!displayedOptions.Contains(StandardPrintTaskOptions.NUp))
                                    {
                                        displayedOptions.Add(StandardPrintTaskOptions.NUp);
                                    }

                                    // These option ids must match the strings the option handler
                                    // compares; layout adjusting starts at "On".
                                    var contentLayoutAdjustingOption = set.CreateItemListOption("ContentLayoutAdjusting", _resourceLoader.GetString("Code_PrintOptionContentLayoutAdjustingTitle"));
                                    contentLayoutAdjustingOption.AddItem("On", _resourceLoader.GetString("Code_PrintOptionContentLayoutAdjustingEnable"));
                                    contentLayoutAdjustingOption.AddItem("Off", _resourceLoader.GetString("Code_PrintOptionContentLayoutAdjustingDisable"));
                                    contentLayoutAdjustingOption.TrySetValue("On");
                                    displayedOptions.Add("ContentLayoutAdjusting");

                                    // Print range starts at "All", so the page selection option
                                    // below is created but not displayed until SelectRange is
                                    // picked.
                                    var printRangeOption = set.CreateItemListOption("PrintRange", _resourceLoader.GetString("Code_PrintOptionPrintRageTitle"));
                                    printRangeOption.AddItem("All", _resourceLoader.GetString("Code_PrintOptionPrintRageAll"));
                                    printRangeOption.AddItem("Current", _resourceLoader.GetString("Code_PrintOptionPrintRageCurrent"));
                                    printRangeOption.AddItem("SelectRange", _resourceLoader.GetString("Code_PrintOptionPrintRageSelectRange"));
                                    printRangeOption.TrySetValue("All");
                                    displayedOptions.Add("PrintRange");

                                    set.CreateTextOption("PageSelection", _resourceLoader.GetString("Code_PrintOptionPageSelectionTitle"));
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                // これはキャンセル処理
                            }
                            catch (PrintNoItemException)
                            {
                                // これはまだ印刷する内容がない状態での通知なので無視する
                            }
                            catch (Exception ex)
                            {
                                HandleException(ex);
                            }
                            finally
                            {
                                // Signalled in the finally so that readyEvent.WaitAsync returns on
                                // success, on the ignored exceptions and on errors.
                                readyEvent.Set();
                            }
                        });

                        // Only after this returns does the finally complete the deferral, so setup
                        // and SetSource finish first.
                        await readyEvent.WaitAsync();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                    finally
                    {
                        deferral.Complete();
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// async void: callers continue at once while handling is queued to the UI thread, which
        /// lets background handlers report errors without awaiting.
        /// </summary>
        private async void HandleException(Exception ex)
        {
            await UIThreadDispatcher.RunAsync(() =>
            {
                _exceptionHandlingService.HandleException(ex);
            });
        }

        public void Dispose()
        {
            // Repeated calls return here, so unsubscribing and unregistering happen once.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Unsubscribing first keeps later pushes or pops from registering the handler again;
            // callbacks already on the stack are left in place.
            _callbackStack.IsEmptyChanged -= CallbackStackIsEmptyChanged;
            UnregisterPrintRequestHandler();
        }

        /// <summary>
        /// Holds one task's scene behind a lock because option handlers and UI-thread code both
        /// reach it; every member does nothing or returns 0 when no scene is set.
        /// </summary>
        private sealed class PrintSceneHost
        {
            private readonly object _syncRoot;
            private PrintScene _scene;

            public PrintSceneHost()
            {
                _syncRoot = new object();
            }
            
            public void SetScene(PrintScene scene)
            {
                lock(_syncRoot)
                {
                    _scene = scene;
                }
            }

            /// <summary>
            /// Every setter changes the scene and then invalidates its preview inside the same
            /// lock, so a preview refresh sees the new setting.
            /// </summary>
            public void SetContentLayoutAdjusting(bool isEnabled)
            {
                lock (_syncRoot)
                {
                    if (_scene == null)
                    {
                        return;
                    }
                    
                    _scene.SetContentLayoutAdjusting(isEnabled);
                    _scene.InvalidatePreview();
                }
            }

            public void SetPrintRange(PrintRange range)
            {
                lock (_syncRoot)
                {
                    if (_scene == null)
                    {
                        return;
                    }

                    _scene.SetPrintRange(range);
                    _scene.InvalidatePreview();
                }
            }

            public void SetPageSelection(IEnumerable<int> selection)
            {
                lock (_syncRoot)
                {
                    if (_scene == null)
                    {
                        return;
                    }

                    _scene.SetPageSelection(selection);
                    _scene.InvalidatePreview();
                }
            }

            /// <summary>
            /// Returns 0 without a scene; PageSelection.Parse then receives 0 as the total.
            /// </summary>
            public int TotalPageCount
            {
                get
                {
                    lock(_syncRoot)
                    {
                        if (_scene == null)
                        {
                            return 0;
                        }
                        return _scene.TotalPageCount;
                    }
                }
            }

            /// <summary>
            /// Feeds the published Printing payloads; 0 before a scene is set or after Complete.
            /// </summary>
            public int PrintingPageCount
            {
                get
                {
                    lock (_syncRoot)
                    {
                        if (_scene == null)
                        {
                            return 0;
                        }
                        return _scene.GetPrintPageCount();
                    }
                }
            }

            /// <summary>
            /// Disposes and clears the scene, so later setters do nothing and a second Complete
            /// returns early.
            /// </summary>
            public void Complete()
            {
                lock(_syncRoot)
                {
                    if (_scene == null)
                    {
                        return;
                    }
                    _scene.Dispose();
                    _scene = null;
                }
            }
        }


        /// <summary>
        /// A stack whose entries can also be removed from the middle: each push gets a Guid, and
        /// its token removes only that id.
        /// </summary>
        private sealed class PrintCallbackStack
        {
            private readonly Repository _repository;

            public PrintCallbackStack()
            {
                _repository = new Repository();
            }
            public event EventHandler IsEmptyChanged
            {
                add
                {
                    _repository.IsEmptyChanged += value;
                }
                remove
                {
                    _repository.IsEmptyChanged -= value;
                }
            }

            /// <summary>
            /// Forwards the repository's emptiness; the odd spelling is the name callers use.
            /// </summary>
            public bool IsEmptry
            {
                get { return _repository.IsEmpty; }
            }

            public IDisposable Push(IPrintCallback callback)
            {
                // The Guid is kept inside the returned Period, so callers cannot remove other
                // entries.
                return new Period(_repository.Push(callback), _repository);
            }

            public bool TryPeek(out IPrintCallback callback)
            {
                return _repository.TryPeek(out callback);
            }

            private sealed class Period : IDisposable
            {
                private readonly Guid _id;
                private readonly Repository _repository;

                public Period(Guid id, Repository repository)
                {
                    _id = id;
                    _repository = repository;
                }
                /// <summary>
                /// Disposing twice is harmless: removing a missing id changes nothing, emptiness
                /// stays the same, and no event is raised.
                /// </summary>
                public void Dispose()
                {
                    _repository.Pop(_id);
                }
            }

            private sealed class Repository
            {
                /// <summary>
                /// _list keeps push order, with its last item as the top, while _dictionary maps
                /// each id to its callback; both change together in Push and Pop.
                /// </summary>
                private readonly List<Guid> _list;
                private readonly Dictionary<Guid, IPrintCallback> _dictionary;

                public event EventHandler IsEmptyChanged;

                public Repository()
                {
                    _list = new List<Guid>();
                    _dictionary = new Dictionary<Guid, IPrintCallback>();
                }

                /// <summary>
                /// Raises the event only when there are subscribers; it is called only after
                /// emptiness has flipped.
                /// </summary>
                private void OnIsEmptyChanged()
                {
                    if (IsEmptyChanged == null)
                    {
                        return;
                    }
                    IsEmptyChanged(this, EventArgs.Empty);
                }

                public bool IsEmpty
                {
                    get { return (_list.Count <= 0); }
                }

                public void Pop(Guid id)
                {
                    // Emptiness is sampled before removing; for example, popping the only entry
                    // turns true-to-false into false-to-true and raises the event, while popping
                    // one of two raises nothing.
                    var isEmpty = IsEmpty;
                    _dictionary.Remove(id);
                    _list.Remove(id);
                    if (isEmpty != IsEmpty)
                    {
                        OnIsEmptyChanged();
                    }
                }

                public Guid Push(IPrintCallback callback)
                {
                    var isEmpty = IsEmpty;
                    // A fresh Guid per push means the same callback pushed twice gets two entries,
                    // and each needs its own token disposed.
                    var guid = Guid.NewGuid();
                    _dictionary.Add(guid, callback);
                    _list.Add(guid);
                    if (isEmpty != IsEmpty)
                    {
                        OnIsEmptyChanged();
                    }
                    return guid;
                }

                public bool TryPeek(out IPrintCallback callback)
                {
                    // An empty stack gives null and false rather than throwing.
                    if (IsEmpty)
                    {
                        callback = null;
                        return false;
                    }
                    
                    // The last id in push order is the top: if A then B were pushed and B's token
                    // disposed, A is returned.
                    var last = _list[_list.Count - 1];
                    callback = _dictionary[last];
                    return true;
                }
            }
        }

        /// <summary>
        /// Previewing carries no page counts, so both counts are 0.
        /// </summary>
        private void PrintTaskPreviewing(PrintTask task, Object o)
        {
            _printTaskEvent.Publish(new Events.Print.PrintTaskEventPayload(Events.Print.PrintTaskState.Previewing, 0, 0));
        }
    }
}
