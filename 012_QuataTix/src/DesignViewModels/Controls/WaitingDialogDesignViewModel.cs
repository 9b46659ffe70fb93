/*
 * Implements IWaitingDialogViewModel with only Message set. CanCancel and HasProgressPercentage
 * stay false, ProgressPercentage stays 0 and CancelCommand is null. CancelLabel starts null but
 * has a public setter.
 */
using QuataTix.ViewModels.Common;
using DravoNia.Foundation;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class WaitingDialogDesignViewModel: IWaitingDialogViewModel
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public WaitingDialogDesignViewModel()
		{
            Message = "ProgressMessage Here";
		}

        #region IWaitingDialogViewModel メンバ
        public ICommand CancelCommand { get; private set; }

        public double ProgressPercentage { get; private set; }

        public string Message { get; private set; }

        public string CancelLabel { get; set; }

        public bool CanCancel { get; private set; }

        public bool HasProgressPercentage { get; private set; }
        #endregion
    }
}
