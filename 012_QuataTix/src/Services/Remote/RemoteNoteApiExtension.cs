/*
 * Reads the note version number from the "DravoNia-Note-Version" response header. It reports false
 * with version 0 when the header is absent or its value is not an integer within long range.
 */
using DravoNia.Foundation;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public static class RemoteNoteApiExtension
    {
        /// <summary>
        /// ノートリソース用ヘッダからバージョン番号を取得する
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="version">バージョン番号</param>
        /// <returns><c>true</c>取得できたら、それ以外は<c>false</c></returns>
        static public bool TryGetNoteVersion(
            this HttpResponseHeaderCollection headers, out long version)
        {
            if (!headers.ContainsKey("DravoNia-Note-Version"))
            {
                version = 0;
                return false;
            }

            // Parsing uses the invariant culture, so the result doesn't depend on the device's
            // regional settings.
            if (!long.TryParse(headers["DravoNia-Note-Version"],
                NumberStyles.Integer, CultureInfo.InvariantCulture, out version))
            {
                version = 0;
                return false;
            }
            return true;
        }
    }
}
