/*
 * Reads one entry of a comparison items array. The keys document, page, authorId and order are the
 * ones ComparisonSharingCommandAppender.SetItems writes, and each read passes zero as the
 * fallback. The struct holds only a reference to the JSON object.
 */
using DravoNia.Foundation;
using Windows.Data.Json;

namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>比較資料更新の個々のドキュメントデータから必要な情報を抜き出すパーサです。</summary>
    public struct ComparisonDocumentParser
    {
        private readonly JsonObject _root;
        public ComparisonDocumentParser(JsonObject root)
        {
            _root = root;
        }

        public long ParseDocument()
        {
            return _root.SafeGetNamedInt64("document", 0L);
        }

        public int ParsePage()
        {
            return _root.SafeGetNamedInt32("page", 0);
        }

        public long ParseAuthor()
        {
            return _root.SafeGetNamedInt64("authorId", 0L);
        }

        public int ParseOrder()
        {
            return _root.SafeGetNamedInt32("order", 0);
        }
    }
}
