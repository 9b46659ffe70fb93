/*
 * Builds NoteSessionViewModel instances for a given session and screen-sharing flag. The six
 * shared services come in once through the constructor and are reused for each view model created.
 * Only the session and the screen-sharing flag change from call to call.
 */
namespace QuataTix.ViewModels.Cards
{
    using Prism.Events;
    using Prism.Windows.AppModel;
    using Services;
    using Services.Sessions;
    using DravoNia.UI;
    using Windows.Graphics.Imaging;
    using Windows.Storage;
    using Windows.Storage.Streams;

    public sealed class NoteSessionViewModelFactory : INoteSessionViewModelFactory
    {
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IResourceLoader _resourceLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowInformationService _windowInformationService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;

        public NoteSessionViewModelFactory(IResourceLoader resourceLoader, IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService, IWindowInformationService windowInformationService, INetworkStatusMonitor networkStatusMonitor, ICardClipViewModelFactory clipViewModelFactory)
        {
            _resourceLoader = resourceLoader;
            _eventAggregator = eventAggregator;
            _exceptionHandlingService = exceptionHandlingService;
            _windowInformationService = windowInformationService;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;
        }

        /// <summary>
        /// Returns a new view model on each call and caches none, so two calls with the same
        /// session produce two separate instances.
        /// </summary>
        public NoteSessionViewModel Create(INoteSession session, BooleanViewModel isScreenSharing)
        {
            return new NoteSessionViewModel(_resourceLoader, _eventAggregator, _exceptionHandlingService, _windowInformationService, _networkStatusMonitor, _clipViewModelFactory, session, isScreenSharing);
        }
    }
}
