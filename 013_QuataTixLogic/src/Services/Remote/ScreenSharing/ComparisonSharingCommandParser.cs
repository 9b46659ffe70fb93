/*
 * Reads the comparison layout and item list written by ComparisonSharingCommandAppender without
 * modifying the JSON object. Every scalar reader passes zero as its fallback. Items are exposed as
 * ComparisonDocumentParser values created on demand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DravoNia.Foundation;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI;

namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>
    /// 比較資料更新のjsonをリードオニーで読み解き、今後片付き良く扱えるようにするためのパーサです。
    /// </summary>
    public sealed class ComparisonSharingCommandParser
    {
        private readonly JsonObject _root;

        public ComparisonSharingCommandParser(JsonObject root)
        {
            _root = root;
        }

        /// <summary>比較資料のグリッドの列数を取り出します。<see cref="IComparisonSharingCommand.ColumnCount"/> </summary>
        public int ParseColumnCount()
        {
            return _root.SafeGetNamedInt32("columnCount", 0);
        }

        /// <summary>比較資料のグリッドの行数を取り出します。<see cref="IComparisonSharingCommand.RowCount"/> </summary>
        public int ParseRowCount()
        {
            return _root.SafeGetNamedInt32("rowCount", 0);
        }

        /// <summary>比較資料のドキュメントプレビュー領域の高さを取り出します。</summary>
        public double ParseHeight()
        {
            return _root.SafeGetNamedNumber("height", 0.0);
        }

        /// <summary>
        /// This is the top edge of the visible bounds as written by SetLayout.
        /// </summary>
        public double ParseScrollOffset()
        {
            return _root.SafeGetNamedNumber("scrollOffset", 0.0);
        }

        public IEnumerable<ComparisonDocumentParser> ParseItems()
        {
            // A missing items array makes this method return null, not an empty sequence, so
            // callers need to check for null before enumerating.
            var itemsJsonArray = _root.SafeGetNamedArray("items", null);
            if (itemsJsonArray == null)
            {
                return null;
            }

            // The projection is lazy, so GetObject runs only during enumeration. If an element is
            // not a JSON object, the error is thrown there and not by this call, and every new
            // enumeration creates fresh parsers.
            return itemsJsonArray.Select(entry => new ComparisonDocumentParser(entry.GetObject()));
        }

    }
}
