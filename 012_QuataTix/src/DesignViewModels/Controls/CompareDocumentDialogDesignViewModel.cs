/*
 * Provides a comparison dialog with ten sample submitted documents and a sample preview dialog,
 * plus a fresh DialogEvent and ProcessState for dialog hosting. Only those four members get
 * values; the commands, flags, capture delegate and other nested view models keep their defaults
 * of null or false. RemoveCommand and CaptureViewAsync have public setters, so a host can assign
 * them after construction. Every other member is fixed once the constructor returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class CompareDocumentDialogDesignViewModel : ICompareDocumentDialogViewModel, IDialogSource
    {
        public CompareDocumentDialogDesignViewModel()
        {
            this.DialogEvent = new DialogEvent();
            this.DialogState = new ProcessState();
            var documents = new List<ISubmitDocumentViewModel>();
            // Each pass creates a separate SubmitDocumentDesignViewModel, so the list holds ten
            // distinct instances rather than one repeated object.
            for (int i = 0; i < 10; ++i)
            {
                documents.Add(new SubmitDocumentDesignViewModel());
            }
            // The populated List is stored as it is, and Documents returns this same instance
            // through its IEnumerable type.
            this.Documents = documents;
            // The preview is its own sample view model, which sets its own dialog event, state,
            // title and download progress when constructed.
            this.PreviewDialogViewModel = new DocumentPreviewDialogDesignViewModel();
        }
        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; private set; }
        public ICommand HideCommand { get; private set; }
        public IEnumerable<ISubmitDocumentViewModel> Documents { get; }
        public bool IsLayoutMode { get; private set; }
        public ICommand ToggleLayoutModeCommand { get; private set; }
        public ICommand RemoveCommand { get; set; }
        public IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
        public BooleanViewModel IsScreenSharing { get; private set; }
        public ICommand ToggleScreenSharingCommand { get; private set; }
        public IServerCapabilitiesViewModel ServerCapabilities { get; private set; }
        public ICommand BeginTrajectoryPointerCommand { get; private set; }
        public ICommand EndTrajectoryPointerCommand { get; private set; }
        public ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; private set; }
        public Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureViewAsync { get; set; }
        public ICommand PrintCommand { get; private set; }
        public bool IsDocumentPreviewing { get; private set; }
        public IBooleanViewModel ShowSentBackNotification { get; private set; }
        public bool IsNameSuppressed { get; private set; }
        public bool IsTeacher { get; }
        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
        public ICommand UseAllCommand { get; }
    }
}
