/*
 * Implements ITimeline2DialogViewModel with an empty constructor and get-only properties that are
 * never assigned, so each member reads as its default value, such as false for IsEnabled.
 */
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class Timeline2DialogDesignViewModel: ITimeline2DialogViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public Timeline2DialogDesignViewModel()
		{
		}

        #region ITimelineDialogViewModel メンバ
        public DravoNia.UI.IDialogEvent DialogEvent { get; }

        public DravoNia.Foundation.ProcessState DialogState { get; }

        public bool IsEnabled { get; }

        public DravoNia.Foundation.ProcessState ProcessState { get; }

        public System.Windows.Input.ICommand HideTimelineCommand { get; }

        public Windows.UI.Xaml.Data.ICollectionView TimelineView { get; }

        public ViewModels.DataExchange.IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
		#endregion
    }
}
