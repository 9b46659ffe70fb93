/*
 * Provides an inert IFullscreenReceiverViewViewModel. The constructor sets only ViewboxLayout, and
 * every other member keeps its default, so states, collections and commands are null and flags are
 * false. Some region names repeat below, and members are grouped by interface only loosely. Any
 * member added to the implemented interface still has to appear here.
 */
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using System.Windows.Input;
using Windows.UI.Xaml.Data;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class FullscreenReceiverViewDesignViewModel : IFullscreenReceiverViewViewModel
    {
        public FullscreenReceiverViewDesignViewModel()
        {
            // ViewboxLayout is get-only, so this constructor is the only place it can be set.
            // Without this line it would hold the enum's default value rather than Disabled.
            ViewboxLayout = DravoNia.UI.Lite.FlexViewboxLayout.Disabled;
        }

        public bool IsShowing { get; private set; }
        public bool IsPresenter { get; private set; }
        public FlexViewboxLayout ViewboxLayout { get; }
        /// <summary>
        /// Null here, unlike the edit dialog placeholder, which creates one with Value true. A
        /// binding to its Value therefore finds no source.
        /// </summary>
        public BooleanViewModel IsVisibleControl { get; private set; }
        public ICommand ToggleVisibleControlCommand { get; private set; }

        public bool IsPresenterFinished { get; private set; }

        public bool IsObserver { get; private set; }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; private set; }

        public IServerCapabilitiesViewModel ServerCapabilities { get; private set; }

        public DrawingSettingsViewModel DrawingSettings { get; private set; }

        public bool ShouldDrawPaletteShowing { get; private set; }

        public ICommand DrawingSelectLaserPointerCommand { get; private set; }

        public ICommand DrawingSelectEraserCommand { get; private set; }

        public ICommand DrawingSelectPenCommand { get; private set; }

        public ICommand EndEditCommand { get; private set; }

        public ICommand BeginEditDrawnCommand { get; private set; }

        /// <summary>
        /// Null, so there is no document list to show. SelectedCard is also null, so no card is
        /// displayed.
        /// </summary>
        public ICollectionView DocumentView { get; private set; }

        public CardViewModel SelectedCard { get; private set; }


        #region IViewSurfaceHost Members

        /// <summary>
        /// Stays null, because nothing assigns it.
        /// </summary>
        public IDynamicLabelSource LabelSource { get; private set; }

        /// <summary>
        /// Fully qualified because this file has no using for DravoNia.Foundation.
        /// </summary>
        public DravoNia.Foundation.ProcessState ProcessState { get; private set; }

        #endregion

        #region IFullscreenReceiverViewViewModel Members

        /// <summary>
        /// Default value of ScreenSharingSyncState, since it is never assigned.
        /// </summary>
        public ScreenSharingSyncState SyncState { get; private set; }

        #endregion

        #region IPlayPageViewModel Members

        /// <summary>
        /// False, because nothing assigns it.
        /// </summary>
        public bool IsAnimationSuspended { get; private set; }

        #endregion

        #region IFullscreenReceiverViewViewModel Members


        /// <summary>
        /// Get-only with no initializer, so it is always null.
        /// </summary>
        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        #endregion

        #region IPlayPageViewModel Members


        /// <summary>
        /// Both move flags are false and both move commands are null, so neither next nor previous
        /// navigation is offered.
        /// </summary>
        public bool CanMoveNext { get; }

        public ICommand MoveNextCommand { get; }

        public bool CanMovePrev { get; }

        public ICommand MovePrevCommand { get; }

        #endregion
    }
}
