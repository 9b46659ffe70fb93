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
            // Only the content headers are exposed. Each call wraps the live collection in a fresh
            // read-only view, so callers cannot change it.
            get { return new ReadOnlyDictionary<string, string>(_responseMessage.Content.Headers); }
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
