/*
 * Defines what a card container offers the cards it holds. This includes shared services for
 * errors, dialogs, resources and events, the author and dirty state, visibility and screen-sharing
 * flags, a progress state, and lookup of cards by Guid key.
 */
namespace QuataTix.ViewModels.Cards
{
    using System;
    using DravoNia.Foundation;
    using QuataTix.Models.Remote;
    using QuataTix.Services;
    using QuataTix.Services.Sessions;
    using DravoNia.UI.DX;
    using global::Prism.Events;
    using global::Prism.Windows.AppModel;
    using DravoNia.UI;

    public interface ICardContainer
    {
        IExceptionHandlingService ExceptionHandlingService { get; }
        IMessageDialogService MessageDialogService { get; }
        IResourceLoader ResourceLoader { get; }
        IEventAggregator EventAggregator { get; }
        IResourceResolver ResourceResolver { get; }
        RemoteUser Author { get; }
        IDirtyState DirtyState { get; }
        BooleanViewModel IsVisibleControl { get; }
        BooleanViewModel IsScreenSharing { get; }
        ProcessState ShowProgressState { get; }
        /// <summary>
        /// ContainsKey lets a caller check that a key exists before using the indexer.
        /// </summary>
        CardViewModel this[Guid key] { get; }
        bool ContainsKey(Guid key);
    }
}
