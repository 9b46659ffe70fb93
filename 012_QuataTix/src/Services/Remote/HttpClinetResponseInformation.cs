using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// HttpClient でのレスポンスの情報クラスです。
    /// </summary>
    public sealed class HttpClinetResponseInformation : IResponseInformation
    {
        /// <summary>
        /// WebServiceから結果として返却されたメッセージを扱います。
        /// </summary>
        private readonly HttpResponseMessage _responseMessage;

        /// <summary>
        /// <see cref="HttpClinetResponseInformation"/>のインスタンスを初期化します。
        /// </summary>
        /// <param name="responseMessage">関連付けられるWebServiceからのレスポンス メッセージ。</param>
        public HttpClinetResponseInformation(HttpResponseMessage responseMessage)
        {
            // The instance takes ownership of the response message; Dispose below releases it.
            _responseMessage = responseMessage;
        }

        /// <summary>
        /// レスポンスヘッダーの読み取り専用ディレクトリを取得します。
        /// </summary>
        public IReadOnlyDictionary<string, string> Headers
        {
            // The response headers and the content headers are exposed together. Each call copies them
            // into a fresh read-only view, so callers cannot change it.
            get
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var header in _responseMessage.Headers)
                {
                    headers[header.Key] = header.Value;
                }
                foreach (var header in _responseMessage.Content.Headers)
                {
                    headers[header.Key] = header.Value;
                }
                return new ReadOnlyDictionary<string, string>(headers);
            }
        }

        /// <summary>
        /// アプリケーションによって使用される、管理対象および非管理対象のアンマネージ リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            _responseMessage.Dispose();
        }
    }

}
