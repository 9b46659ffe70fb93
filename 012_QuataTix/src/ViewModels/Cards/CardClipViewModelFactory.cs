/*
 * Builds CardClipViewModel instances from services injected once, adding the dirty state and
 * screen-sharing flag passed to each Create call. The resource resolver is not stored; the
 * provider is asked for it on every call.
 */
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using DravoNia.Foundation;
using DravoNia.UI;
using Prism.Events;
using Prism.Windows.AppModel;
using QuataTix.ViewModels.Common;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// <see cref="CardClipViewModel"/> を生成するクラスです。
	/// </summary>
	public sealed class CardClipViewModelFactory : ICardClipViewModelFactory
	{
		public CardClipViewModelFactory(
			IEventAggregator eventAggregator,
			IResourceLoader resourceLoader,
			IMessageDialogService messageDialogService,
			IExceptionHandlingService exceptionHandlingService,
			IResourceResolverProvider resourceResolverProvider,
			IViewSwitch viewSwitch)
		{
			this._eventAggregator = eventAggregator;
			this._resourceLoader = resourceLoader;
			this._messageDialogService = messageDialogService;
			this._exceptionHandlingService = exceptionHandlingService;
			this._resourceResolverProvider = resourceResolverProvider;
			this._viewSwitch = viewSwitch;
		}

		private readonly IEventAggregator _eventAggregator;
		private readonly IResourceLoader _resourceLoader;
		private readonly IMessageDialogService _messageDialogService;
		private readonly IExceptionHandlingService _exceptionHandlingService;
		/// <summary>
		/// The provider is kept instead of a resolver, so each new clip gets the resolver that is
		/// current when the clip is created.
		/// </summary>
		private readonly IResourceResolverProvider _resourceResolverProvider;
		private readonly IViewSwitch _viewSwitch;

		/// <summary>
		/// <see cref="CardClipViewModel"/> のオブジェクトを生成します。
		/// </summary>
		public CardClipViewModel Create(IDirtyState dirtyState, BooleanViewModel isScreenSharing)
		{
			var resourceResolver = _resourceResolverProvider.GetResourceResolver();
			return new CardClipViewModel(_eventAggregator, _resourceLoader, _messageDialogService, _exceptionHandlingService,
				resourceResolver, _viewSwitch, dirtyState, isScreenSharing);
		}
	}
}
