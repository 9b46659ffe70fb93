/*
 * Builds CardClipViewModel instances by combining services injected once into the factory with
 * arguments given to each call. Each Create call asks the resolver provider for a resolver at that
 * moment. Every new view model therefore gets whatever resolver the provider returns at creation
 * time, not one captured when the factory was built.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.Services;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed class CardClipViewModelFactory : ICardClipViewModelFactory
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IResourceLoader _resourceLoader;
        private readonly IResourceResolverProvider _resourceResolverProvider;
        private readonly IViewSwitch _viewSwitch;

        public CardClipViewModelFactory(IEventAggregator eventAggregator, IResourceLoader resourceLoader, IMessageDialogService messageDialogService, IExceptionHandlingService exceptionHandlingService,
            IResourceResolverProvider resourceResolverProvider,
            IViewSwitch viewSwitch)
        {
            _eventAggregator = eventAggregator;
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _exceptionHandlingService = exceptionHandlingService;
            _resourceResolverProvider = resourceResolverProvider;
            _viewSwitch = viewSwitch;
        }

        public CardClipViewModel Create(IDirtyState dirtyState, BooleanViewModel isScreenSharing)
        {
            // The resolver is fetched on every call rather than stored in a field, so clips
            // created at different times can receive different resolvers.
            var resourceResolver = _resourceResolverProvider.GetResourceResolver();
            return new CardClipViewModel(_eventAggregator, _resourceLoader, _messageDialogService, _exceptionHandlingService, resourceResolver, _viewSwitch, dirtyState, isScreenSharing);
        }
    }
}
