#pragma warning restore 1591

using System;
using System.Linq;
using System.Threading;
using Windows.Foundation.Collections;
using Windows.Storage;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series.Serialization;
using Microsoft.Practices.Prism.Mvvm;
using QuataTix.Logic.ViewModels.Settings;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Datastore;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Report;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Services.Serialization;
using QuataTix.Logic.Services.Stores.Notes;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Services.Export;
using QuataTix.Logic.Services.Upload;
using QuataTix.Logic.Services.Stores.Courses;
using DravoNia.UI;
using DravoNia.UI.Desktop.Services;
#if WINDOWS_STORE || UNIVERSAL
using Faye;
#endif

using Windows.ApplicationModel.Activation;
using Windows.Storage.Pickers;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        #region CommandRelayMethod

        private async Task AddFileFromCaptureAsync()
        {
            StorageFile file;
            var cancellationTokenProvider = default(ICancellationTokenProvider);
            try
            {
                if (!this.IsOpened)
                {
                    return;
                }
                cancellationTokenProvider = this._systemPopupCancellationTokenContext.GetTokenProvider();
                file = await CameraLauncher.CaptureFileAsync(cancellationTokenProvider.Token);
                if (file == null)
                {
                    return;
                }
            }
            finally
            {
                if (cancellationTokenProvider != null)
                {
                    cancellationTokenProvider.Dispose();
                }
            }
            using (this.ShowProgressBarState.BeginProcessing())
            {
                await Awaitables.Using(() => {
                    return new TemporaryFile(file, false, CreationCollisionOption.ReplaceExisting);
                }).ProcessAsync(async tempFile => {
                    var shringRequired = false;
                    var cancellationToken = CancellationToken.None;
                    var extension = file.FileType.ToLower();
                    if (FileExtensions.PictureFileExtensions.Contains(extension.ToLowerInvariant()))
                    {
                        shringRequired = await PictureCardDispenser.IsShringRequiredAsync(file, cancellationToken);
                        if (shringRequired)
                        {
                            Func<Task<TemporaryFile>> createShrinkedFile = delegate() {
                                return this._userSession.CreateUserTemporaryFileAsync(".jpg", cancellationToken);
                            };
                            Func<TemporaryFile, Task> addShrinkedPictureCard = async delegate(TemporaryFile shrinkedFile) {
                                await PictureCardDispenser.ShrinkAsync(tempFile.Ref, shrinkedFile.Ref, cancellationToken);
                                await this.NoteSessionViewModel.AddPictureCardAsync(shrinkedFile.Ref, true, "Capture");
                                shrinkedFile.Detach();
                            };
                            // 画像から縮小画像を生成
                            await Awaitables.Using(createShrinkedFile).ProcessAsync(addShrinkedPictureCard);
                        }
                        else
                        {
                            await this.NoteSessionViewModel.AddPictureCardAsync(tempFile.Ref, true, "Capture");
                            tempFile.Detach();
                        }
                    }
                    else if (FileExtensions.VideoFileExtensions.Contains(extension.ToLowerInvariant()))
                    {
                        await this.NoteSessionViewModel.AddVideoCardAsync(tempFile.Ref, true, "Capture");
                        tempFile.Detach();
                    }
                    else
                    {
                        return;
                    }
                    await this.SaveDirtyAsync(true);
                });
            }
        }

        private async Task OpenNoteAsync()
        {
            using (this.DialogState.BeginProcessing())
            {
                try
                {
                    var dialogResult = await this._selectNoteDialogViewModel.ShowDialogWithCoursesAsync(this._userSession);
                    if (dialogResult.IsCancelled)
                    {
                        throw new UnexpectedException();
                    }
                    await this.OpenNoteAsync(dialogResult.Data);
                }
                catch (DialogAbortedException)
                {
                    // DialoagがAbortしたケースは何もしない
                }
                catch (OperationCanceledException)
                {
                    OpenNoteWithDialog();
                }
                catch (Exception e)
                {
                    if (this._exceptionHandlingService.HandleException(e))
                    {
                        OpenNoteWithDialog();
                    }
                }
            }
        }
        #endregion
    }
}
