/*
 * Implements ISubmissionDialogViewModel with no state or behavior. The constructor is empty and no
 * property is ever assigned, so every member reads as its type's default: null for the commands
 * and child view models, and false for IsEnabled.
 */
using DravoNia.Foundation;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SubmissionDialogDesignViewModel: ISubmissionDialogViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public SubmissionDialogDesignViewModel()
		{
		}

        #region ISubmissionDialogViewModel メンバ
        public DravoNia.UI.IDialogEvent DialogEvent { get; }

        public ProcessState DialogState { get; }

        public bool IsEnabled { get; }

        public System.Windows.Input.ICommand HideHeadlineCommand { get; }

        public System.Windows.Input.ICommand NewSubmissionCommand { get; }

        public ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }

        public ViewModels.DataExchange.ISubmissionPreviewDialogViewModel PreviewDialogViewModel { get; }
		#endregion
    }
}
