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

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService :
        IRemoteClientService, IDisposable
    {
        #region Notes

        public async Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);
            var response = await this.UncheckGetNoteVersionAsync(token, noteId, cancellationToken);

            // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
            server.ResponseOnTaskCompleted(response);

            // A null response means the request could not be made at all. The non-Try variant
            // reports that as WebException.
            if (response == null)
            {
                throw new WebException();
            }

            try
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        {
                            var json = await response.Content.ReadAsStringAsync();
                            var jsonObject = JsonObject.Parse(json);
                            // The "data" value is a JSON number, which is a double. It is cast to
                            // long, so values above 2^53 lose precision.
                            return (long)jsonObject["data"].GetNumber();
                        }

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    // 412 is used by the server for the "too many versions" condition and is
                    // surfaced as InvalidOperationException so callers can handle it separately.
                    case HttpStatusCode.PreconditionFailed: // Too Many Versions
                        throw new InvalidOperationException();

                    default:
                        throw new WebException();
                }
            }
            finally
            {
                response.Dispose();
            }
        }

        /// <summary>
        /// This is the required-sign-in variant. Every status except 200 becomes an exception.
        /// </summary>
        public async Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadNoteAsync(token, noteId, storageFile, cancellationToken, progress);

            // 返却を待たないように
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        // The response information is built before the using block disposes the
                        // response.
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NotFound:
                        // not found.
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        // access denied.
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.PreconditionFailed: // Too Many Versions
                        throw new InvalidOperationException();

                    default:
                        throw new WebException();
                }
            }
        }

        #endregion

        #region Document Attachment Layer

        /// <summary>
        /// This maps a layer type to the address segment and the multipart field name. Only the two
        /// listed types are valid; any other value throws ArgumentOutOfRangeException before a
        /// request is made.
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

        private static async Task<IInkObjectDataSet> ParseDocumentAttachmentLayerAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // response: 入出力等
            if (response == null)
            {
                throw new WebException();
            }

            // This method owns the response and disposes it. Callers must not read the content
            // after this call returns.
            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        // 空のレイヤーを返却する。
                        return await DravoNiaDX.JsonInkObjectDataSet.CreateFromJsonStringAsync(@"{ ""ho"": [ null, null ] }", cancellationToken);

                    // Both 206 and 200 carry a full JSON layer body here and are parsed the same
                    // way.
                    case HttpStatusCode.PartialContent:
                    case HttpStatusCode.Ok:
                        var s = await response.Content.ReadAsStringAsync();
                        var dataSet = await DravoNiaDX.JsonInkObjectDataSet.CreateFromJsonStringAsync(s, cancellationToken);

                        return dataSet;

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
