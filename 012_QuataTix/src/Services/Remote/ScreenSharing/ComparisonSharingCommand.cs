/*
 * Writes and reads the JSON for a comparison screen-sharing command.
 * ComparisonSharingCommandAppender writes a grid layout and an items array into a JsonObject the
 * caller supplies, returning itself for chaining; ComparisonSharingCommandParser reads the same
 * keys back, and ComparisonDocumentParser reads one item. Key names must match on both sides.
 */
using System.Linq;
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using Windows.Data.Json;

namespace QuataTix.Services.Remote.ScreenSharing
{
	public struct ComparisonDocumentParser
	{
		private readonly JsonObject _root;
		public ComparisonDocumentParser(JsonObject root)
		{
			_root = root;
		}
		
		public long ParseDocument()
		{
			return _root.SafeGetNamedInt64("document");
		}

		public int ParsePage()
		{
			return _root.SafeGetNamedInt32("page");
		}

		public long ParseAuthor()
		{
			return _root.SafeGetNamedInt64("authorId");
		}

		public int ParseOrder()
		{
			return _root.SafeGetNamedInt32("order");
		}
	}

	public sealed class ComparisonSharingCommandAppender
	{
		private readonly JsonObject _root;

		public ComparisonSharingCommandAppender(JsonObject root)
		{
			_root = root;
		}
	
		public ComparisonSharingCommandAppender SetLayout(GridLayout gridLayout)
		{
			_root.SetNamedValue("columnCount",	JsonValue.CreateNumberValue(gridLayout.GridSize.ColumnCount));
			_root.SetNamedValue("rowCount",		JsonValue.CreateNumberValue(gridLayout.GridSize.RowCount));
			_root.SetNamedValue("height",		JsonValue.CreateNumberValue(gridLayout.PanelSize.Height));
			// Only the top edge of the visible bounds is sent, under the key scrollOffset.
			_root.SetNamedValue("scrollOffset",	JsonValue.CreateNumberValue(gridLayout.VisibleBounds.Top));
			return this;
		}
		
		/// <summary>
		/// Each tag becomes one item object with document, page, authorId and order; an empty
		/// sequence writes an empty array, and a second call replaces the previous array.
		/// </summary>
		public ComparisonSharingCommandAppender SetItems(System.Collections.Generic.IEnumerable<DocumentTagWithOrder> tags)
		{
			var array = new JsonArray();
			foreach(var tag in tags)
			{
				array.Add(new JsonObject
				{
					{"document",	JsonValue.CreateNumberValue(tag.DocumentPageTag.Id)},
					{"page",		JsonValue.CreateNumberValue(tag.DocumentPageTag.Page)},
					{"authorId",	JsonValue.CreateNumberValue(tag.DocumentPageTag.Author)},
					{"order",		JsonValue.CreateNumberValue(tag.Order)},
				});
			}
			_root.SetNamedValue("items", array);
			return this;
		}
	}

	public sealed class ComparisonSharingCommandParser
	{
		private readonly JsonObject _root;

		public ComparisonSharingCommandParser(JsonObject root)
		{
			_root = root;
		}
	
		public int ParseColumnCount()
		{
			return _root.SafeGetNamedInt32("columnCount");
		}

		public int ParseRowCount()
		{
			return _root.SafeGetNamedInt32("rowCount");
		}

		public double ParseHeight()
		{
			return _root.SafeGetNamedNumber("height");
		}

		public double ParseScrollOffset()
		{
			return _root.SafeGetNamedNumber("scrollOffset");
		}
		
		public System.Collections.Generic.IEnumerable<ComparisonDocumentParser> ParseItems()
		{
			var array = _root.SafeGetNamedArray("items");
			// When SafeGetNamedArray yields null this returns null, so callers must check before
			// enumerating; the projection is lazy, and an entry that is not a JSON object makes
			// GetObject throw only during enumeration.
			if(array == null)
				return null;

			return array.Select(entry => new ComparisonDocumentParser(entry.GetObject()));
		}
	}
}
