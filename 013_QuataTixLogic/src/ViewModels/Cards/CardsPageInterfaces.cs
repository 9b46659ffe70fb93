using System;
using Windows.UI;
using Windows.UI.Xaml.Media;

using DravoNia.Foundation;
using DravoNia.UI;

using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;

namespace QuataTix.Logic.ViewModels.Cards
{
    /// <summary>
    /// The single editing activity a card is in at a time; Nothing means no editing.
    /// </summary>
    public enum CardEditMode
    {
        Nothing,
        Drawing,
        TitleEditing,
        AnnotationEditing,
        AudioCapturing,
    }


    /// <summary>
    /// Lets a card surface take its background either as a plain colour or as a brush.
    /// </summary>
    public interface IBackgroundHolder
    {
        void SetBackcolor(Color color);
        void SetBackground(SolidColorBrush brush);
    }

    /// <summary>
    /// Services and shared state handed to the cards it holds, together with lookup of a card by
    /// its Guid.
    /// </summary>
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
        /// indexing CardViewModel behavior
        /// </summary>
        /// <param name="key"> passed way is key </param>
        /// <returns> it is card view model </returns>
        CardViewModel this[Guid key] { get; }

        /// <summary>
        /// a method which check implementation who it has or not
        /// </summary>
        /// <param name="key"> argument value </param>
        /// <returns> it should be check value(true/false) </returns>
        bool ContainsKey(Guid key);
    }

    public interface IResourceResolverProvider
    {
        IResourceResolver GetResourceResolver();
    }

    public interface INoteSessionViewModelFactory
    {
        /// <summary>
        /// Builds the session view model for one note session, sharing the screen-sharing flag
        /// passed in.
        /// </summary>
        NoteSessionViewModel Create(INoteSession session, BooleanViewModel isScreenSharing);
    }

    public interface ICardClipViewModelFactory
    {
        /// <summary>
        /// Builds a card clip view model bound to the given dirty-state tracker and screen-sharing
        /// flag.
        /// </summary>
        CardClipViewModel Create(IDirtyState dirtyState, BooleanViewModel isScreenSharing);
    }
}
