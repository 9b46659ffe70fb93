/*
 * Writes a comparison layout and its item list into a JsonObject supplied by the caller, using the
 * keys that ComparisonSharingCommandParser reads. Each setter returns this, so calls can be
 * chained on one object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI;

namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>
    /// 比較資料更新のjsonに書き込みを行い、今後片付き良く扱えるようにするためのappenderです。
    /// </summary>
    public sealed class ComparisonSharingCommandAppender
    {
        private readonly JsonObject _root;

        public ComparisonSharingCommandAppender(JsonObject root)
        {
            _root = root;
        }

        public ComparisonSharingCommandAppender SetLayout(GridLayout gridLayout)
        {
            // SetNamedValue replaces keys that already exist, so calling SetLayout again
            // overwrites the earlier layout and does not add to it.
            _root.SetNamedValue("columnCount", JsonValue.CreateNumberValue(gridLayout.GridSize.ColumnCount));
            _root.SetNamedValue("rowCount", JsonValue.CreateNumberValue(gridLayout.GridSize.RowCount));
            _root.SetNamedValue("height", JsonValue.CreateNumberValue(gridLayout.PanelSize.Height));
            // The scroll offset is taken from the top edge of the visible bounds, which is the
            // vertical position the reader gets back from ParseScrollOffset.
            _root.SetNamedValue("scrollOffset", JsonValue.CreateNumberValue(gridLayout.VisibleBounds.Top));
            return this;
        }

        public ComparisonSharingCommandAppender SetItems(IEnumerable<DocumentTagWithOrder> tags)
        {
            // The whole array is rebuilt on each call. An empty tag sequence writes an empty
            // array, not a missing key, so the parser's ParseItems returns an empty sequence for
            // it and not null.
            var items = new JsonArray();
            foreach (var tag in tags)
            {
                // Each value is written as a JSON number, and the key names must match those
                // ComparisonDocumentParser reads.
                items.Add(new JsonObject
                {
                    { "document", JsonValue.CreateNumberValue(tag.DocumentPageTag.Id) },
                    { "page", JsonValue.CreateNumberValue(tag.DocumentPageTag.Page) },
                    { "authorId", JsonValue.CreateNumberValue(tag.DocumentPageTag.Author) },
                    { "order", JsonValue.CreateNumberValue(tag.Order) }
                });
            }
            _root.SetNamedValue("items", items);
            return this;
        }
    }
}
