using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Publishes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Models.Local.Entities;
using DravoNia.UI;
using QuataTix.Logic.Models.Local;
using Microsoft.Practices.Prism.StoreApps;
using Windows.Foundation;
using Windows.ApplicationModel.Core;
// Disabling warning CS0168: Variable declared but not used
#pragma warning disable 168
// Disabling warning CS0219: Variable assigned but not used
#pragma warning disable 219

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>Upload one material.</summary>
        /// <param name="progress">An encapsulates handler for upload-progress.</param>
        /// <param name="ticket">A ticket of the material to upload.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>Returns the task.</returns>
        public async Task UploadAsync(IProgress<UploadProgressInfo> progress, PostMaterialTicket ticket, CancellationToken cancellationToken)
        {
            // The asset groups are keyed by Guid. Building all of them before any upload starts
            // means the upload step gets the complete list in one call.
            List<IGrouping<Guid, AssetFile>> uploadingAssetGroup;

            // アップロードするアセットグループの作成
            uploadingAssetGroup = await GroupUploadingAssetsAsync(ticket.Document, cancellationToken);

            // アセットファイルのアップロード
            await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>((items) =>
            {
                // 状況をレポート
                progress.Report(items);
            }));

            // The async delegate has an empty body. This step therefore only creates the
            // AsyncDisposables through the factory delegate and hands it to ProcessAsync. The
            // order is fixed: this block starts only after every asset upload has completed,
            // because both earlier calls are awaited. Cancellation is not passed here.
            await Awaitables.Using(delegate { return new AsyncDisposables(); }).ProcessAsync(async delegate (AsyncDisposables disposables)
            {
            });
        }
    }
}
