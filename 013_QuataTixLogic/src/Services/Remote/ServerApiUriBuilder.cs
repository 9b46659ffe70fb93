/*
 * Builds API request URIs by formatting a relative path and resolving it against the server's
 * FrontendUri.
 */
using System;
using System.Globalization;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>サインイン状態でAPIリクエストを行うためのURIを構築するユーティリティ クラス</summary>
    internal static class ServerApiUriBuilder
    {
        /// <summary>サインイン状態でAPIリクエストを行うためのURIを構築する。</summary>
        /// <param name="serverInformation">DravoNiaServer情報</param>
        /// <param name="apiFormat">string.Formatメソッドに渡される書式指定文字列。</param>
        /// <param name="parameters">string.Formatメソッドに渡されるフォーマットリストパラメーター</param>
        /// <returns>生成された新しいUrl。</returns>
        public static Uri GetSignedInServerApiUri(this ServerInformation serverInformation, string apiFormat, params object[] parameters)
        {
            // The path is formatted with the invariant culture, so 1.5 becomes "1.5" and not
            // "1,5". The result is then resolved with the standard Uri rules: a base path without
            // a trailing slash has its last segment replaced, and a format that starts with "/"
            // replaces the whole path.
            return new Uri(serverInformation.FrontendUri, string.Format(CultureInfo.InvariantCulture, apiFormat, parameters));
        }
    }
}
