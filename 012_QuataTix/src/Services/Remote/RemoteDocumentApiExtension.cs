/*
 * Reads the document generation number from the "DravoNia-Generation" response header. The out
 * value is 0 and the result false when the header is absent or its value doesn't parse as a long.
 */
using DravoNia.Foundation;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public static class RemoteDocumentApiExtension
    {
        /// <summary>
        /// ドキュメントリソース用ヘッダーからドキュメント世代番号を取得する
        /// </summary>
        /// <param name="headers"></param>
        /// <param name="generation">ドキュメント世代番号</param>
        /// <returns><c>true</c>取得できたら、それ以外は<c>false</c></returns>
        static public bool TryGetDocumentAttachmentGeneration(
            this HttpResponseHeaderCollection headers, out long generation)
        {
            if (!headers.ContainsKey("DravoNia-Generation"))
            {
                generation = 0;
                return false;
            }

            // NumberStyles.Integer with the invariant culture allows surrounding whitespace and a
            // leading sign, so " -5" parses as -5.
            if (!long.TryParse(headers["DravoNia-Generation"],
                NumberStyles.Integer, CultureInfo.InvariantCulture, out generation))
            {
                generation = 0;
                return false;
            }
            return true;
        }
    }
}
