/*
 * Reads note versions, downloads notes into a storage file, and parses document attachment layers
 * from HTTP responses. The public note calls pass a lambda to RunPersonalUserFunctionAsync, which
 * gives the matching Unchecked request a user token and cancellation token. The result is then
 * checked: an error status, a missing version header or an unexpected download code throws, and
 * only a successful result is returned. For attachment layers, the layer type is mapped to a URL
 * path segment, and the reply's HTTP status decides whether an ink data set is built or which
 * exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Security.Cryptography;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using DravoNiaPdf;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http.Headers;
using Faye;
using WebException = System.Net.WebException;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService :
        IRemoteClientService, IDisposable
    {
        #region Notes

        public async Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
        {
            // The using block disposes the response, so the version header must be read inside it.
            using (var response = await this.RunPersonalUserFunctionAsync((userToken, cancelToken) => this.UncheckGetNoteVersionAsync(userToken, noteId, cancelToken), user, cancellationToken))
            {
                // The status is checked first, so the header is only parsed on a successful
                // response.
                this.EnsureSuccessStatusCode(response);
                long version;
                // A successful response without a readable version header is unexpected, not version zero.
                if (!RemoteNoteApiExtension.TryGetNoteVersion(response.Headers, out version))
                    throw new UnexpectedException();
                return version;
            }
        }

        /// <summary>
        /// This is the required-sign-in variant. A note still being prepared throws
        /// DownloadWaitingForReadiedException.
        /// </summary>
        public async Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // On Ok, the response is detached and handed to the returned information object; on
            // any other code it stays attached to this using block.
            using (var dr = Detachable.Attach(await this.RunPersonalUserFunctionAsync((userToken, cancelToken) => this.UncheckDownloadNoteAsync(userToken, noteId, storageFile, cancelToken, progress), user, cancellationToken)))
            {
                // Processing means the server is still preparing the note, so callers get a
                // distinct exception they can wait on and retry; any other code is unexpected.
                switch (this.EnsureSuccessDownloadResponseCode(dr.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(dr.Detach());
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    default:
                        throw new UnexpectedException();
                }
            }
        }

        #endregion

        #region Document Attachment Layer

        /// <summary>
        /// Any other value, including an undefined cast integer, throws with the parameter name.
        /// </summary>
        private static string CreateDocumentAttachmentLayerPartString(DocumentAttachmentLayerType layerType)
        {
            switch (layerType)
            {
                case DocumentAttachmentLayerType.ExtensionLayer:
                    return "extension_layers";

                case DocumentAttachmentLayerType.AnnotationLayer:
                    return "annotation_layers";

                default:
                    throw new ArgumentOutOfRangeException("layerType");
            }
        }

        /// <summary>
        /// Takes ownership of the response and disposes it whether parsing succeeds or an exception
        /// is thrown.
        /// </summary>
        private static async Task<IInkObjectDataSet> ParseDocumentAttachmentLayerAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // response: 入出力等
            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    // No body is read here, so a 204 never reaches ReadAsStringAsync.
                    case HttpStatusCode.NoContent:
                        // 空のレイヤーを返却する。
                        return await DravoNiaDX.JsonInkObjectDataSet.CreateFromJsonStringAsync(@"{ ""ho"": [ null, null ] }", cancellationToken);

                    // A 206 is handled exactly like a 200: the whole body is read as one JSON
                    // string.
                    case HttpStatusCode.PartialContent:
                    case HttpStatusCode.Ok:
                        var s = await response.Content.ReadAsStringAsync();
                        var dataSet = await DravoNiaDX.JsonInkObjectDataSet.CreateFromJsonStringAsync(s, cancellationToken);

                        return dataSet;

                    // A 404 becomes FileNotFoundException and a 403 becomes
                    // UnauthorizedAccessException; every other status, such as 401 or 500, falls
                    // to WebException.
                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }
        #endregion
        #region AddAnnotationPackageToContentPartsAsync

        #endregion
    }
}
