/*
 * Declares small view model contracts shared across pages: progress and visibility switches, a
 * dialog close command, and read-only server feature flags with an event raised when those flags
 * change.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System;
using System.Windows.Input;
using Windows.UI.Xaml.Navigation;


namespace QuataTix.Logic.ViewModels.Common
{
    public interface IViewSwitch
    {
        ProcessState ShowProgressBarState { get; }   // For App handled progress bar
        ProcessState ShowProgressRingState { get; }
        BooleanViewModel IsVisibleControl { get; }
    }


    public interface IDialogViewModel
    {
        ICommand CloseCommand { get; }
    }


    public interface IServerCapabilitiesViewModel
    {
        Boolean IsScreenSharingSupported { get; }
        Boolean IsScreenSharingDelegationSupported { get; }
        Boolean IsDocumentAttachmentSupported { get; }
        Boolean IsMaterialBoxUploadDestinationSelectable { get; }
        Boolean IsMultiSubmissionSupported { get; }

        /// <summary>
        /// A plain EventHandler carries no details, so listeners must re-read the capability flags
        /// after it fires.
        /// </summary>
        event EventHandler ServerCapabilitiesChanged;
    }
}
