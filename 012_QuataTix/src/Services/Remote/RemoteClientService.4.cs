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

        public async Task<NoteUploadResult> UploadNoteAsync(ISignedInUserCore user, INoteUploadPackage noteUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null) { throw new ArgumentNullException("user"); }
            if (noteUploadPackage == null) { throw new ArgumentNullException("noteUploadPackage"); }

            // アップロード用データを取得
            var metaHelper = new RemoteMetaHelper(noteUploadPackage.GetNoteUploadPackageDescriptionFile());
            var notePackage = noteUploadPackage.GetNotePackageStorageFile();
            var thumbnailPackage = noteUploadPackage.GetThumbnailPackageStorageFile();
            var silverlightNoteIndexPackage = noteUploadPackage.GetSilverlightNoteIndexPackageStorageFile();

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // Dictionaryの構築
            // claimable, emailNotify, ekit1Id, id, llnpattern は行わない。
            var metaDictionary = new Dictionary<string, object>()
            {
                { "title", metaHelper.GetValue("title") },
                { "description", metaHelper.GetValue("description") },
                { "memory", metaHelper.GetValue("memory") },
                { "minute", metaHelper.GetValue("minute", 0) },
                { "shareable", metaHelper.GetValueBoolean("shareable") },
                { "pdlAttribute", metaHelper.GetValue("pdlAttribute") },
                { "settingPublic", metaHelper.GetValueBoolean("settingPublic") },
                { "attribute", metaHelper.GetValue("attribute") },
                { "latitude", metaHelper.GetValue("latitude", (double)0.0) },
                { "longitude", metaHelper.GetValue("longitude", (double)0.0) },
                { "note", metaHelper.GetValue("note") },
                { "ink2Version", metaHelper.GetValue("ink2Version") },
                { "created", metaHelper.GetValue("created", DateTime.Now) },
                { "modified", DateTime.Now },
                { "public", metaHelper.GetValueBoolean("public") },
                { "publishDate", metaHelper.GetValueDate("publishDate") },
                { "llnFilePath", notePackage != null ? notePackage.Name : "" },
                { "silverlightNoteIndexPackagePath", silverlightNoteIndexPackage != null ? silverlightNoteIndexPackage.Name : "" },
                { "imageFilePath", thumbnailPackage != null ? thumbnailPackage.Name : "" }                    
            };

            // ノート本体の取得
            var noteHeaderResponseJson = string.Empty;

            // マルチパートデータの準備
            var contentParts = new HttpMultipartFormDataContent();

            // DataContractJsonSerializerに渡すオブジェクトは
            // メタ情報と添付ファイルのリストの構築
            // 添付ファイルの種類は images、 llns、 llts、 silverlightNoteIndexPackageData、wrms の５種類
            // jsonは送信後、 破棄していいよ
            using (var content = new MemoryStream())
            {
                // 必要なサイズ以下のサイズの時にのみ 添付する
                const int contentAvailableSize = 1024*1024*200;

                // images は 画像ファイル、例えば .jpgや.pngの類がここにくる。
                var settings = new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                };

                // 画像ファイル
                var imageFiles = new List<object>();

                {
                    // アップロードサイズの総計を計算する
                    var length = metaHelper.GetImageLength();

                    // Each attachment group is included only when its total length is within 200
                    // MiB (209,715,200 bytes). A group over the limit is left out entirely, with
                    // no error.
                    if (contentAvailableSize >= length)
                    {
                        foreach (var entry in metaHelper.EnumerateImageFiles())
                        {
                            try
                            {
                                // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                var image = await noteUploadPackage.GetFileAsync(entry.Value) as StorageFile;

                                // 画像リストに追加
                                imageFiles.Add(entry.Key);

                                // マルチパートフォームデータの作成
                                var data = new HttpStreamContent(await image.OpenReadAsync());
                                data.Headers.ContentMD5 = await image.CalculateMd5Async();
                                contentParts.Add(data, "images[]", image.Name);
                            }
                            catch (Exception ex)
                            {
                                // 取得に失敗
                                Logger.GetLogger().ExceptError("Can't process images. ", ex);
                            }
                        }
                    }
                }

                // llns 履歴ファイル
                var llnFiles = new List<object>();

                {
                    // 複数文字列への対応
                    var patterns = new[] { "taking", "teachingform" };
                    {
                        var length = metaHelper.GetLastIdFileLength();

                        if (contentAvailableSize >= length)
                        {
                            foreach (var pattern in patterns)
                            {
                                try
                                {
                                    // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                    var llns = await noteUploadPackage.GetFileAsync(string.Format("{0}.llns", metaHelper.GetValue(pattern))) as StorageFile;
                                    llnFiles.Add(pattern);
                                    {
                                        var data = new HttpStreamContent(await llns.OpenReadAsync());
                                        data.Headers.ContentMD5 = await llns.CalculateMd5Async();
                                        contentParts.Add(data, "llns[]", llns.Name);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // 取得に失敗
                                    Logger.GetLogger().ExceptError(string.Format("Can't process llns : pattern = {0}. ", pattern), ex);
                                }
                            }
                        }
                    }
                }

                // llts タイムスケールファイル
                var lltFiles = new List<object>();

                {
                    // アップロードサイズの計算
                    var length = metaHelper.GetLlntLength();

                    if (contentAvailableSize >= length)
                    {
                        // The timescale file name is fixed; there is only ever zero or one llts
                        // part.
                        const string pattern = "taking.llnt";

                        try
                        {
                            // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                            var llts = await noteUploadPackage.GetFileAsync(pattern) as StorageFile;
                            lltFiles.Add(pattern);
                            {
                                var data = new HttpStreamContent(await llts.OpenReadAsync());
                                data.Headers.ContentMD5 = await llts.CalculateMd5Async();
                                contentParts.Add(data, "llts[]", llts.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // 取得に失敗
                            Logger.GetLogger().ExceptError(string.Format("Can't process llts. pattern = {0}", pattern), ex);
                        }
                    }
                }

                // wrms カスタム罫線
                var wrmFiles = new List<object>();

                {
                    // アップロードサイズ計算
                    var length = metaHelper.GetWrmLength();


                    if (contentAvailableSize >= length)
                    {
                        foreach (var entry in metaHelper.EnumerateWrmFiles())
                        {
                            try
                            {
                                // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                var wrm = await noteUploadPackage.GetFileAsync(entry.Value) as StorageFile;

                                // 挿入
                                wrmFiles.Add(entry.Key);

                                // マルチパートに挿入
                                var data = new HttpStreamContent(await wrm.OpenReadAsync());
                                data.Headers.ContentMD5 = await wrm.CalculateMd5Async();
                                contentParts.Add(data, "wrms[]", wrm.Name);
                            }
                            catch (Exception ex)
                            {
                                // 取得に失敗
                                Logger.GetLogger().ExceptError("Can't process wrms. ", ex);
                            }
                        }
                    }
                }

                // liveAudioFiles 音声ファイル

                // アップロードサイズの計算
                // 108MB を超えた場合は音声添付しない
                const int maxLive = 108 * 1024 * 1024;
                const int maxLiveCount = 2;

                // Audio goes out only when the helper accepts the 200 MiB total, the 108 MiB audio
                // cap (113,246,208 bytes) and the two-file count.
                var liveUploadAvailable = metaHelper.IsLiveUploadAvailable(contentAvailableSize, maxLive, maxLiveCount);
                if (liveUploadAvailable)
                {
                    // 音声添付可能ならやる

                    // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                    var li1 = await noteUploadPackage.GetFileAsync("li1.pcm") as StorageFile;
                    var li2 = await noteUploadPackage.GetFileAsync("li2.pcm") as StorageFile;

                    {
                        // マルチパートに挿入
                        var data = new HttpStreamContent(await li1.OpenReadAsync());
                        data.Headers.ContentMD5 = await li1.CalculateMd5Async();
                        contentParts.Add(data, "li1", li1.Name);
                    }

                    {
                        // マルチパートに挿入
                        var data = new HttpStreamContent(await li2.OpenReadAsync());
                        data.Headers.ContentMD5 = await li2.CalculateMd5Async();
                        contentParts.Add(data, "li2", li2.Name);
                    }

                    {
                        // サイズを取りたいだけなので、 Closeした後後、引き直している
                        var itokerList = new StorageFile[] { li1, li2 };
                        // The sizes are read again after the streams have been handed to the
                        // multipart content. Both are read in parallel.
                        var fileInfoList = await Task.WhenAll(itokerList.Select(async file =>
                        {
                            var properties = await file.GetBasicPropertiesAsync();
                            return new
                            {
                                file,
                                size = properties.Size
                            };
                        }));

                        // 録音音声添付済みの場合
                        // 録音音声用のフラグが立っているかどうかのチェックと、ファイルサイズのチェックを行います
                        if (fileInfoList.All(fileInfo => fileInfo.size == 0))
                        {
                            // clear
                            await fileInfoList[0].file.DeleteAsync();
                            await fileInfoList[1].file.DeleteAsync();
                        }
                    }
                }

                // metaDictionaryの追加
                if (imageFiles.Any())
                {
                    metaDictionary["images"] = imageFiles;
                }

                if (llnFiles.Any())
                {
                    metaDictionary["llns"] = llnFiles;
                }

                if (lltFiles.Any())
                {
                    metaDictionary["llts"] = lltFiles;
                }

                if (wrmFiles.Any())
                {
                    metaDictionary["wrms"] = wrmFiles;
                }

                // 固定値の追加
                metaDictionary["noteType"] = "material";
                metaDictionary["latitude"] = 0;
                metaDictionary["longitude"] = 0;
                metaDictionary["address"] = "";
                metaDictionary["viewCount"] = 0;
                metaDictionary["uKitTitle"] = "";
                metaDictionary["uKitCreator"] = "";
                metaDictionary["uKitVersion"] = "";
                metaDictionary["uKitCreated"] = "";
                metaDictionary["pdfpageTuple"] = "";

                // JSONに変換する
                var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, object>), settings);

                // Simple dictionary format writes the dictionary as a plain JSON object keyed by
                // name, instead of a list of key/value pairs.
                serializer.WriteObject(content, metaDictionary);
                // The stream is rewound so the JSON part is sent from the beginning.
                content.Position = 0;

                // Dataパートを追加する
                var sc = new HttpStreamContent(content.AsInputStream());

                // application/jsonだが一応いれておく
                sc.Headers.ContentType = new HttpMediaTypeHeaderValue("application/json");
                // The metadata part is named "NoteInfo" and is added last, after all file parts.
                sc.Headers.ContentDisposition = new HttpContentDispositionHeaderValue("form-data")
                {
                    Name = "NoteInfo"
                };

                contentParts.Add(sc);

                // Execute
                var response = await UploadNoteToServerAsync(token, contentParts, cancellationToken, progress);

                // 返却を待たないように
                server.ResponseOnTaskCompleted(response);

                try
                {
                    // 公開されたノートの取得結果が返ってくる

                    if (response == null)
                    {
                        throw new WebException();
                    }

                    switch (response.StatusCode)
                    {
                        // A 204 is accepted with no body, which leaves the result JSON as the
                        // empty string.
                        case HttpStatusCode.NoContent:
                            // ほとんど、こないぞ、この応答
                            break;

                        case HttpStatusCode.Ok:
                        case HttpStatusCode.Created:
                            // 文字列取得
                            noteHeaderResponseJson = await response.Content.ReadAsStringAsync();
                            break;

                        default:
                            throw new WebException();
                    }
                }
                finally
                {
                    if (response != null)
                    {
                        response.Dispose();
                    }
                }
            }

            // closed
            await noteUploadPackage.RemoveCacheAsync();

            // The returned JSON is empty on 204 and holds the server's note header on 200 or 201.
            return new NoteUploadResult(noteUploadPackage, notePackage, thumbnailPackage, noteHeaderResponseJson);
        }

        #endregion

        #region Assets


        /// <summary>
        /// 部材の共有用のアップロードを行います。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="assetUploadPackage">部材のアップロードデータ。</param>
        /// <param name="cancellationToken">キャンセレーショントークン。</param>
        /// <param name="progress">パーセンテージを返すレスポンス。</param>
        /// <returns>結果の文字列。</returns>
        public async Task<Guid> UploadAssetPackageAsync(ISignedInUserCore user, IAssetUploadPackage assetUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null) { throw new ArgumentNullException("user"); }
            if (assetUploadPackage == null) { throw new ArgumentNullException("assetUploadPackage"); }

            // アップロード用データを取得
            var metaHelper = new AssetMetaHelper(assetUploadPackage.GetUploadPackageDescriptionFile());

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // Dictionaryの構築 values中のnull対策 (' ⌃⌃)
            var metaDictionary = new Dictionary<string, object>()
            {
                { "settingPublic", metaHelper.GetValueBoolean("settingPublic", true) },
                { "charCode", metaHelper.GetValueInt32("charCode", 11) },
                { "fontSize", metaHelper.GetValueInt32("fontSize", 29) },
                { "memory", metaHelper.GetValueInt32("memory", 1) },
                { "viewCount", metaHelper.GetValueInt32("viewCount", 0) },
                { "fontColor", metaHelper.GetValueInt32("fontColor", 221384) },
                { "name", metaHelper.GetValueString("name", "") },
                { "title", metaHelper.GetValueString("title", "") },
                { "comment", metaHelper.GetValueString("comment", "") },
                { "uKitCreated", metaHelper.GetValueString("uKitCreated", "") },
                { "uKitCreator", metaHelper.GetValueString("uKitCreator", "") },
                { "uKitTitle", metaHelper.GetValueString("uKitTitle", "") },
                { "uKitVersion", metaHelper.GetValueString("uKitVersion", "") },
                { "note", metaHelper.GetValueString("note", "") },
                { "contentId", metaHelper.GetValue("contentId") ?? 0L },
                { "bgColor", metaHelper.GetValueString("bgColor", "") },
                { "charType", metaHelper.GetValueString("charType", "is") }
            };

            // escapes
            {
                // aliasが存在する場合はそれを採用する。
                var alias = metaHelper.GetValueString("alias", null);
                if (!string.IsNullOrWhiteSpace(alias))
                {
                    metaDictionary["alias"] = alias;
                }
            }

            // 新規アセットときは claimable は true で
            // 既存のを再利用する際は false にしましょう
            if (assetUploadPackage.CanClaim)
            {
                metaDictionary["claimable"] = true;
            }

            // もし公開日時があるならば
            metaDictionary["publishDate"] = metaHelper.GetValueDate("publishDate");

            // thumb: Jsonの文字列配列を表現します
            metaDictionary["thumb"] = new[] { "thumbnail.png" };

            // マルチパートの作成
            var contentParts = new HttpMultipartFormDataContent();

            // thumbnail+.png をマルチパートに添付するか
            // img_1.png, img_2.png の連番ファイルを添付するか
            foreach (var name in new [] { "thumbnail.png", "img_1.png", "img_2.png"})
            {
                // メタデータファイルの登録
                try
                {
                    var file = await assetUploadPackage.GetFileAsync(name) as StorageFile;

                    // HttpMultipartFormDataContentにFileストリームを挿入する
                    {
                        var data = new HttpStreamContent(await file.OpenReadAsync());
                        data.Headers.ContentMD5 = await file.CalculateMd5Async();
                        // The part is added before the size check below, so an empty file is still
                        // uploaded and only logged.
                        contentParts.Add(data, "asset", file.Name);
                    }
  
                    var properties = await file.GetBasicPropertiesAsync();

                    // ファイルサイズが0の場合は破損しているとみなす。
                    if (properties.Size == 0)
                    {
                        Logger.GetLogger().ExceptError("Caution ! assigned empty asset file. " + file.Path);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // エラッチョ
                    Logger.GetLogger().ExceptError("Can't process thumbnail. ", ex);
                }
            }

            // DataContractJsonSerializerに渡すオブジェクトはこうする。
            using (var content = new MemoryStream())
            {
                // JSONに変換
                var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, object>), new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
                serializer.WriteObject(content, metaDictionary);
                content.Position = 0;
                // Dataパートを追加する
                var sc = new HttpStreamContent(content.AsInputStream());
                // application/jsonだが一応いれておく
                sc.Headers.ContentType = new HttpMediaTypeHeaderValue("application/json");
                sc.Headers.ContentDisposition = new HttpContentDispositionHeaderValue("form-data")
                {
                    Name = "assetInfo"
                };
                contentParts.Add(sc);

                // 実行
                var response = await this.UploadAssetDataToServerAsync(token, contentParts, cancellationToken, progress);

                // 返却を待たないように
                server.ResponseOnTaskCompleted(response);

                // 公開されたノートの取得結果が返ってくる
                if (response == null)
                {
                    throw new WebException();
                }

                // Even 201 or 204 are treated as failure here.
                if (response.StatusCode != HttpStatusCode.Ok)
                {
                    throw new WebException();
                }

                // 文字列の取得
                var json = await response.Content.ReadAsStringAsync();

                var jsonObject = JsonObject.Parse(json);

                // 個別データの取得
                return Guid.Parse(jsonObject["assetId"].GetString());
            }
        }

        /// <summary>
        /// This waits for a connection attempt after the token, which DownloadAssetThumbnailAsync
        /// does not do.
        /// </summary>
        public async Task<IResponseInformation> DownloadAssetAsync(ISignedInUserCore user, Guid assetId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadAssetAsync(token, assetId, storageFile, cancellationToken, progress);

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
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        public async Task<IResponseInformation> DownloadAssetThumbnailAsync(ISignedInUserCore user, Guid assetId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // No connection attempt is made before this request, unlike DownloadAssetAsync.
            var response = await this.UncheckDownloadAssetThumbnailAsync(token, assetId, thumbnailSize, index, storageFile, cancellationToken, progress);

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
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        #endregion

        #region Document

        /// <summary>
        /// ドキュメントファイルをダウンロードする。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="storageFile">文書ファイルの保存先ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るProgress。</param>
        /// <returns>成否を判定する文字列。</returns>
        public async Task<IResponseInformation> DownloadDocumentAsync(ISignedInUserCore user, long documentId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadDocumentAsync(token, documentId, storageFile, cancellationToken, progress);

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
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        public async Task<long> GetDocumentThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // REST API
            var addr = ApiAddresses.Docs((ulong)documentId, thumbnailSize, index);

            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

            // 返却を待たないように
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            // The HEAD response is not disposed in this method.
            switch (response.StatusCode)
            {
                case HttpStatusCode.Ok:
                    // A HEAD request returns no body, so the generation is read from the response
                    // headers only.
                    return RemoteClientService.ParseGeneration(response);

                case HttpStatusCode.NotFound:
                    throw new FileNotFoundException();

                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedAccessException();

                default:
                    throw new WebException();
            }
        }

        public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadDocumentThumbnailAsync(token, documentId, thumbnailSize, index, storageFile, cancellationToken, progress);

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
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// The generation parameter is not sent; the upload is a PUT of the "thumbnail" part for
        /// the given page.
        /// </summary>
        public async Task UpdateDocumentThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // The cast requires a StorageFile. Any other IStorageFile gives null and fails on the
            // next use.
            var file = thumbnailFile as StorageFile;

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();

            {
                var data = new HttpStreamContent(await file.OpenReadAsync());
                data.Headers.ContentMD5 = await file.CalculateMd5Async();

                // The field name "thumbnail" is what marks this part as the page thumbnail in the
                // shared upload call.
                contentParts.Add(data, "thumbnail");

                // 送信
                var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);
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
                            break;

                        case HttpStatusCode.Forbidden:
                            throw new UnauthorizedAccessException();

                        default:
                            throw new WebException();
                    }
                }
            }
        }

        /// <summary>
        /// Ink2スナップショットを取得する。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="snapshotId">スナップショットID。</param>
        /// <param name="thumbnailSize">サムネイルサイズ。</param>
        /// <param name="index">インデックス</param>
        /// <param name="storageFile">保存先ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るprogress。</param>
        /// <returns>成否を判定する文字列。</returns>
        public async Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId,
            ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadDocumentThumbnailSnapshotAsync(token, documentId, snapshotId, thumbnailSize, index, storageFile, cancellationToken, progress);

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
                        return ResponseInformation.CreateResponseInformation(response);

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

        /// <summary>
        /// The HEAD response is not disposed here; the generation comes from its headers.
        /// </summary>
        public async Task<long> GetDocumentAttachmentLayerGenerationAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // メタデータ
            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            // Layer addresses are documents/{id}/page_files/{page}/{layer segment}.
            var addr = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Ok:
                    return RemoteClientService.ParseGeneration(response);

                case HttpStatusCode.NotFound:
                    throw new FileNotFoundException();

                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedAccessException();

                default:
                    throw new WebException();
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

        /// <summary>
        /// Sign-in is required here, so "Try" covers only the missing response.
        /// </summary>
        public async Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var addr = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            // The generation is sent as an If-None-Match value. A server that still holds that
            // generation can answer 204, which ParseDocumentAttachmentLayerAsync turns into an
            // empty layer rather than an error.
            var addtionalHeader = new Dictionary<string, string>
            {
                {
                    "if-none-match", generation.ToString()
                }
            };

            using (var response = await this.SendGetRequestAsync(new Uri(addr), token, cancellationToken, progress, addtionalHeader))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // 接続不能の場合
                if (response == null)
                {
                    // A null response means no connection. It returns null instead of throwing,
                    // unlike the generation queries that use the same address.
                    return null;
                }

                // The response is disposed twice: inside ParseDocumentAttachmentLayerAsync and by
                // the enclosing using. The second dispose runs after parsing has already finished.
                return await ParseDocumentAttachmentLayerAsync(response, cancellationToken);
            }
        }

        /// <summary>
        /// Failed sign-in returns false without any request being made.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return false;
            }

            // 接続可３
            await this.TryConnectToService();

            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var getRequestUriString = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            // ダウンロード開始
            using (var response = await this.SendGetRequestAsync(new Uri(getRequestUriString), token, cancellationToken, progress))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // 接続不能の場合
                if (response == null)
                {
                    return false;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        // コンテンツ無し。何もせずに終了
                        break;

                    case HttpStatusCode.Ok:
                        {
                            // 一時ファイルにダウンロードを開始。
                            // 一時ファイルはダウンロードが終わるか中断された時点で削除されます。
                            using (var memoryStream = new MemoryStream())
                            using (var outputStream = memoryStream.AsOutputStream())
                            {
                                // 一時ファイルに書き込み
                                await response.Content.WriteToStreamAsync(outputStream);
                                // The whole compressed body is held in memory before it is
                                // extracted. Position is reset to 0 so the extractor reads from
                                // the start and not from the end of what was written.
                                await memoryStream.FlushAsync();
                                memoryStream.Position = 0;

                                // 圧縮データはダウンロードを完了したら、すぐ解凍して保存します。
                                await DravoNia.System.IO.ArchiveExtractor.ExtractToStorageFileAsync(
                                    memoryStream.AsInputStream(),
                                    layerPartString,
                                    storageFile);
                            }
                        }
                        break;

                    // A 503 is treated like "no content": no exception, and the final size check
                    // decides the result.
                    case HttpStatusCode.ServiceUnavailable:
                        break;

                    // A 404 returns false without looking at the file, so an earlier local copy is
                    // ignored in this case only.
                    case HttpStatusCode.NotFound:
                        // 表示対象が見つからない時は何も表示しない。
                        return false;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }

            // ファイルが存在するかどうか
            var properties = await storageFile.GetBasicPropertiesAsync();
            // Even on 204 and 503 the result depends on the target file's size. A file left from
            // an earlier download still counts as present, and a zero-length file counts as
            // absent.
            return properties.Size != 0;
        }

        public async Task<long> PushDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // メタデータ
            var layerPartString = CreateDocumentAttachmentLayerPartString(targetLayer);

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();
            {
                // データセットの保存
                // jsonデータの変な改行でサーバとつぶれる対策
                const bool isPrettyPrintJson = false;

                using (var inputStream = new MemoryStream())
                {
                    // The JSON is written without pretty printing; the setting above keeps
                    // newlines out of the body sent to the server.
                    await dataSet.SaveToStreamAsync(inputStream, isPrettyPrintJson);
                    // The stream is rewound so the multipart content sends the data from the
                    // beginning.
                    inputStream.Position = 0;

                    var params1 = new HttpStreamContent(inputStream.AsInputStream());
                    // The MD5 comes from the data set itself, not from the stream, so it must hash
                    // the same bytes that SaveToStreamAsync wrote.
                    params1.Headers.ContentMD5 = await dataSet.CalculateMd5Async();

                    // マルチパートの作成
                    contentParts.Add(params1, layerPartString, QuataTix.Models.Remote.FileNames.LayersJsonFile);

                    // 送信
                    var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);

                    // 返却を待たないように
                    server.ResponseOnTaskCompleted(response);

                    // response: 入出力等
                    if (response == null)
                    {
                        throw new WebException();
                    }

                    using (response)
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.Ok:
                                // On success, the new generation number is read from the response.
                                // Callers can pass it back later as the If-None-Match value.
                                return RemoteClientService.ParseGeneration(response);

                            case HttpStatusCode.NotFound:
                                throw new FileNotFoundException();

                            case HttpStatusCode.Forbidden:
                                throw new UnauthorizedAccessException();

                            default:
                                throw new WebException();
                        }
                    }
                }
            }
        }

        #endregion

        #region Document Attachment Annotation icon

        /// <summary>
        /// ドキュメントファイルにアノテーションのアイコンを送信します。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="page">ページ番号。</param>
        /// <param name="generation">世代番号。</param>
        /// <param name="thumbnailFile">サムネイル保存ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るProgress。</param>
        /// <returns>なし。</returns>
        public async Task UpdateDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var file = thumbnailFile as StorageFile;

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();

            {
                var data = new HttpStreamContent(await file.OpenReadAsync());
                data.Headers.ContentMD5 = await file.CalculateMd5Async();

                // Same upload path as the page thumbnail; only the part name "annotation_icon"
                // differs.
                contentParts.Add(data, "annotation_icon");

                // 送信
                var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);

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
                            break;

                        case HttpStatusCode.Forbidden:
                            throw new UnauthorizedAccessException();

                        default:
                            throw new WebException();
                    }
                }
            }
        }

        public async Task<long> GetDocumentAnnotationThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // REST API
            var addr = ApiAddresses.Docs((ulong)documentId, thumbnailSize, index);

            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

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
                        return RemoteClientService.ParseGeneration(response);

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// Failed sign-in and no response both return null. 403 and unexpected statuses still
        /// throw.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return null;
            }

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadDocumentAnnotationThumbnailAsync(token, documentId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                return null;
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    // No content and not found both mean "no icon to show" and return null instead
                    // of throwing.
                    case HttpStatusCode.NoContent:
                    case HttpStatusCode.NotFound:
                        // 表示が見つからない時は何も表示しない
                        return null;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        #endregion

        #region Document Attachment Layer with snapshot

        public async Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            try
            {
                return await this.UncheckExistDocumentAttachmentLayerSnapshotAsync(user, documentId, snapshotId, page, layerType, cancellationToken);
            }
            catch (RemoteApplicationException)
            {
                // 意味的な例外は終了
                throw;
            }
            catch (Exception exception)
            {
                Logger.GetLogger().ExceptError(exception);

                // エラーだから諦める
                return false;
            }
        }

        /// <summary>
        /// Failed sign-in and a missing response return false, while 403 and unknown statuses
        /// throw.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return false;
            }

            // 接続可３
            await this.TryConnectToService();

            // A snapshot id of long.MaxValue becomes an empty snapshot segment in the address, so
            // it asks for the current layer instead of a stored snapshot. Any other value,
            // including 0 and negatives, is sent as its decimal text.
            var currentTimeSnapshot = (snapshotId == long.MaxValue) ? "" : snapshotId.ToString();
            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var getRequestUriString = ApiAddresses.Docs(documentId, "page_files", page, layerPartString, currentTimeSnapshot);

            // ダウンロード開始
            using (var response = await this.SendGetRequestAsync(new Uri(getRequestUriString), token, cancellationToken, progress))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // response: 入出力等
                if (response == null)
                {
                    return false;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        // コンテンツ無し。何もせずに終了
                        break;

                    case HttpStatusCode.Ok:
                        {
                            // 一時ファイルにダウンロードを開始。
                            // 一時ファイルはダウンロードが終わるか中断された時点で削除されます。
                            using (var memoryStream = new MemoryStream())
                            using (var outputStream = memoryStream.AsOutputStream())
                            {
                                // 一時ファイルに書き込み
                                await response.Content.WriteToStreamAsync(outputStream);
                                // Position must return to 0 after writing, or the extractor would
                                // see an empty stream.
                                await memoryStream.FlushAsync();
                                memoryStream.Position = 0;

                                // 圧縮データはダウンロードを完了したら、すぐ解凍して保存します。
                                await DravoNia.System.IO.ArchiveExtractor.ExtractToStorageFileAsync(
                                    memoryStream.AsInputStream(),
                                    layerPartString,
                                    storageFile);
                            }
                        }
                        break;

                    // A 503 does not raise an error here. The result comes from the existing
                    // file's size.
                    case HttpStatusCode.ServiceUnavailable:
                        break;

                    case HttpStatusCode.NotFound:
                        // 表示対象が見つからない時は何も表示しない。
                        return false;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }

            // ファイルが存在するかどうか
            var properties = await storageFile.GetBasicPropertiesAsync();
            // As in TryGetDocumentAttachmentLayerAsync, 204 and 503 fall through to this size
            // check. The answer reflects whatever the file already holds.
            return (properties.Size != 0);
        }

        /// <summary>
        /// The snapshot id is passed unchanged to the download helper, unlike the layer snapshot
        /// fetch, which maps long.MaxValue.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return null;
            }

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadDocumentAnnotationThumbnailSnapshotAsync(token, documentId, snapshotId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                return null;
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    // As in the non-snapshot version, 204 and 404 return null and only 403 and
                    // unexpected statuses throw.
                    case HttpStatusCode.NoContent:
                    case HttpStatusCode.NotFound:
                        return null;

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
