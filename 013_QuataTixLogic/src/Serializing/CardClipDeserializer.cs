/*
 * Turns a UTF-8 JSON stream into a CardClip, a set of cards linked by connections and group
 * states. The two public async entry points read the whole stream and parse it.
 * DeserializeNoteAsync also checks the version and format and then descends into "data".
 * SafeGetCardClip walks the "frames" array and picks a Get*Card builder from each frame's "type";
 * each builder creates the card from "id", applies the shared metadata and gadgets, reads its own
 * content, then makes sure the card has a usable drawn gadget. Only after all cards exist are
 * connections and group fold states applied, because both look cards up by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Thumbnails;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Library.Extensions;
using DravoNia.UI;
using QuataTix.Logic.Models.Audios;
using DravoNia.Series;
using DravoNia.Logging;
using DravoNia.Foundation;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using QuataTix.Logic.Models.Assets;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.Serializing
{
	/// <summary>
	/// Apart from the two public entry points, every member is a private reader, mostly an
	/// extension method on JsonObject that reads the key passed as name; many return null when no
	/// object is found there, and callers assign that null as it stands.
	/// </summary>
	public static class CardClipDeserializer
	{
		#region Common Helper

		/// <summary>
		/// Reads all strings from stream.
		/// </summary>
		/// <param name="stream">Data stream.</param>
		/// <param name="byteLength">Byte length of stream to read.</param>
		/// <param name="cancellationToken">Token of cancellation request.</param>
		/// <returns>Task is canceled, task is faulted state, Task&lt;string&gt; in other cases.</returns>
		private static async Task<string> ReadToEndAsync(IInputStream stream, uint byteLength, CancellationToken cancellationToken)
		{
			// Disposing the reader at the end of the using block would also close the stream,
			// which the DetachStream call in finally prevents.
			using (var reader = new DataReader(stream))
			{
				try
				{
					reader.UnicodeEncoding = UnicodeEncoding.Utf8;
					// readCount is the number of bytes actually loaded and can be smaller than
					// byteLength if the stream ends early; cancelling the token cancels the load
					// and the awaited task throws.
					var readCount = await reader.LoadAsync(byteLength).AsTask(cancellationToken);
					return reader.ReadString(readCount);
				}
				finally
				{
					// Detaching in finally, even after a failed or cancelled load, leaves the
					// caller's stream open and still owned by the caller.
					reader.DetachStream();
				}
			}
		}

		#endregion

		#region JSON Deserialize - Gadget


		/// <summary>
		/// Each title field is read separately; the only null return is when name holds no object,
		/// and ApplyCommonCardProperty assigns that null to the card.
		/// </summary>
		private static TitleGadget SafeGetNamedTitleGadget(this JsonObject json, string name)
		{
			var titleObject = json.SafeGetNamedObject(name);
			if (titleObject == null) return null;

			var text = titleObject.SafeGetNamedString("text");
			var fontSize = titleObject.SafeGetNamedNumber("font_size");
			var forecolor = titleObject.SafeGetNamedColor("forecolor");
			var halign = titleObject.SafeGetNamedTextAlignment("h_alignment");
			var valign = titleObject.SafeGetNamedVerticalAlignment("v_alignment");

			return new TitleGadget
			{
				Text = text,
				FontSize = fontSize,
				Forecolor = forecolor,
				HorizontalAlignment = halign,
				VerticalAlignment = valign,
			};
		}

		/// <summary>
		/// Called only when the gadgets object contains the key; it always returns a DrawnGadget,
		/// whose asset file stays null when "asset" yields nothing.
		/// </summary>
		private static DrawnGadget SafeGetNamedDrawnGadget(this JsonObject json, string name, bool isDownloaded)
		{
			var drawnObject = json.SafeGetNamedObject(name);
			var canvasSize = drawnObject.SafeGetNamedSize("canvas");

			AssetFile assetFile = null;
			var assetObject = drawnObject.SafeGetNamedAsset("asset", isDownloaded);
			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject);

				// Thumbnails are attached only when an asset exists, so thumbnail entries next to
				// a missing asset are dropped.
				var thumbnailExtensions = drawnObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}

			return new DrawnGadget(canvasSize, assetFile);
		}

		/// <summary>
		/// Maps the "play" string to BgmMode; any other value, including a missing one, throws
		/// ArgumentOutOfRangeException, and nothing in this class catches it, so one such gadget
		/// fails the whole deserialize call.
		/// </summary>
		private static BgmGadget SafeGetNamedBgmGadget(this JsonObject json, string name, bool isDownloaded)
		{
			// until the gadgets are materialized, need to be checked if nil.
			var gadgetObject = json.SafeGetNamedObject(name);
			if (gadgetObject == null) return null;

			var mode = gadgetObject.SafeGetNamedString("play");
			var bgmMode = default(BgmMode);
			switch (mode)
			{
				case "none":
					bgmMode = BgmMode.None;
					break;
				case "continue":
					bgmMode = BgmMode.Continue;
					break;
				case "new":
					bgmMode = BgmMode.New;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			AssetFile assetFile = null;
			var bgmAssetObject = gadgetObject.SafeGetNamedAsset("asset", isDownloaded);
			if (bgmAssetObject != null)
			{
				// Audio assets use the three-argument AssetFile constructor with 0 and false, the
				// same as narration and audio content, and get no thumbnails.
				assetFile = new AssetFile(bgmAssetObject, 0, false);
			}

			return new BgmGadget
			{
				Mode = bgmMode,
				AudioFile = assetFile,
			};
		}

		private static NarrationGadget SafeGetNamedNarrationGadget(this JsonObject json, string name, bool isDownloaded)
		{
			var gadgetObject = json.SafeGetNamedObject(name);
			if (gadgetObject == null) return null;

			// A missing "start_point" gives StartSeconds 0.0.
			var startPoint = gadgetObject.SafeGetNamedNumber("start_point", 0.0);

			AssetFile assetFile = null;
			var narrationAssetObject = gadgetObject.SafeGetNamedAsset("asset", isDownloaded);
			if (narrationAssetObject != null)
			{
				assetFile = new AssetFile(narrationAssetObject, 0, false);
			}

			return new NarrationGadget
			{
				NarrationFile = assetFile,
				StartSeconds = startPoint,
			};
		}

		/// <summary>
		/// A frame is a center point plus a scale; a missing "scale" becomes 0.0.
		/// </summary>
		private static TransitionFrame SafeGetNamedTransitionFrame(this JsonObject json, string name)
		{
			var frameObject = json.SafeGetNamedObject(name);
			if (frameObject == null) return null;

			var center = frameObject.SafeGetNamedPoint("center");
			var scale = frameObject.SafeGetNamedNumber("scale", 0.0);

			return new TransitionFrame(center, scale);
		}

		private static TransitionGadget SafeGetNamedTransitionGadget(this JsonObject json, string name)
		{
			// until the gadgets are materialized, need to be checked if nil.
			var gadgetObject = json.SafeGetNamedObject(name);
			if (gadgetObject == null) return null;

			// Start and end are read independently, so either can be null while the other is set.
			var startFrame = gadgetObject.SafeGetNamedTransitionFrame("start");
			var endFrame = gadgetObject.SafeGetNamedTransitionFrame("end");

			return new TransitionGadget
			{
				Start = startFrame,
				End = endFrame,
			};
		}

		#endregion

		#region JSON Deserialize - Content

		/// <summary>
		/// Sets the pattern that the video, PDF, web and map readers repeat: read the size, read an
		/// optional asset, then merge thumbnails into the asset only when it exists.
		/// </summary>
		private static PictureContent SafeGetNamedPictureContent(this JsonObject json, string name, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			var contentSize = contentObject.SafeGetNamedSize("size");
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject);

				var thumbnailExtensions = contentObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}

			return new PictureContent(contentSize, assetFile);
		}

		/// <summary>
		/// duration is the card's DurationSeconds, already set by ApplyCommonCardProperty, and is
		/// the default out point; with duration 5.0 and no trim keys, the content runs from in 0.0
		/// to out 5.0 at volume 1.0, not muted.
		/// </summary>
		private static VideoContent SafeGetNamedVideoContent(this JsonObject json, string name, double duration, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			var contentSize = contentObject.SafeGetNamedSize("size");
			var inPoint = contentObject.SafeGetNamedNumber("in_point", 0.0);
			var outPoint = contentObject.SafeGetNamedNumber("out_point", duration);
			var sourceVolume = contentObject.SafeGetNamedNumber("source_volume", 1.0);
			var isSourceMuted = contentObject.SafeGetNamedBoolean("is_source_muted", false);
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject);

				var thumbnailExtensions = contentObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}

			return new VideoContent(contentSize, inPoint, outPoint, sourceVolume, isSourceMuted, assetFile);
		}

		/// <summary>
		/// Reads the same trim and volume keys as video plus "backcolor"; its asset is built like
		/// the bgm asset and takes no thumbnails.
		/// </summary>
		private static AudioContent SafeGetNamedAudioContent(this JsonObject json, string name, double duration, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			var contentSize = contentObject.SafeGetNamedSize("size");
			var inPoint = contentObject.SafeGetNamedNumber("in_point", 0.0);
			var outPoint = contentObject.SafeGetNamedNumber("out_point", duration);
			var sourceVolume = contentObject.SafeGetNamedNumber("source_volume", 1.0);
			var isSourceMuted = contentObject.SafeGetNamedBoolean("is_source_muted", false);
			var backColor = contentObject.SafeGetNamedColor("backcolor");
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject, 0, false);
			}

			return new AudioContent(contentSize, backColor, inPoint, outPoint, sourceVolume, isSourceMuted, assetFile);
		}

		private static PdfPageContent SafeGetNamedPdfPageContent(this JsonObject json, string name, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			var contentSize = contentObject.SafeGetNamedSize("page_size");
			// Reads "page_index" through the plain indexer rather than a Safe helper, rounds it
			// and casts to uint; Math.Round rounds half to even, so 2.6 becomes 3 and 2.5 becomes
			// 2.
			var pageIndex = (uint)Math.Round(contentObject["page_index"].GetNumber());
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				// The same page index is passed to the AssetFile constructor and to
				// PdfPageContent.
				assetFile = new AssetFile(assetObject, pageIndex);

				var thumbnailExtensions = contentObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}

			return new PdfPageContent(contentSize, pageIndex, assetFile);
		}

		private static WebPageContent SafeGetNamedWebPageContent(this JsonObject json, string name, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			// Besides size and asset, web content carries the page URI read from "uri".
			var uri = contentObject.SafeGetNamedUri("uri");
			var pageSize = contentObject.SafeGetNamedSize("size");
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject);

				var thumbnailExtensions = contentObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}

			return new WebPageContent(uri, pageSize, assetFile);
		}

		/// <summary>
		/// Unknown or missing "type" strings fall back to Standard, so unlike the bgm mode this
		/// mapping never throws.
		/// </summary>
		private static MapMode SafeGetNamedMapMode(this JsonObject json, string name)
		{
			var str = json.SafeGetNamedString(name);
			switch (str)
			{
				case "standard": return MapMode.Standard;
				case "hybrid": return MapMode.Hybrid;
				case "satellite": return MapMode.Satellite;
				default: return MapMode.Standard;
			}
		}

		/// <summary>
		/// A missing region object yields a region whose center and span are both (0.0, 0.0).
		/// </summary>
		private static MapRegion SafeGetNamedMapRegion(this JsonObject json, string name)
		{
			var regionObject = json.SafeGetNamedObject(name);
			if (regionObject == null)
			{
				return new MapRegion(
					new MapLocation(0.0, 0.0),
					new MapLocation(0.0, 0.0));
			}

			var center = regionObject.SafeGetNamedMapLocation("center");
			var span = regionObject.SafeGetNamedMapLocation("span");

			return new MapRegion(center, span);
		}

		/// <summary>
		/// Array elements that are not objects become a default MapAnnotation rather than being
		/// skipped, so the result has one annotation per array element.
		/// </summary>
		private static MapAnnotation SafeGetMapAnnotation(this IJsonValue jsonValue)
		{
			var annotationObject = jsonValue.SafeGetObject();
			if (annotationObject == null) return new MapAnnotation();

			var position = annotationObject.SafeGetNamedMapLocation("position");
			var title = annotationObject.SafeGetNamedString("title");
			// The stored flag is inverted: a missing "title_auto_generated" reads as false, so
			// IsTitleModified becomes true.
			var isTitleModified = !annotationObject.SafeGetNamedBoolean("title_auto_generated", false);

			return new MapAnnotation
			{
				Location = position,
				Title = title,
				IsTitleModified = isTitleModified,
			};
		}

		/// <summary>
		/// A lazy iterator; nothing is read from the array until the ToList call when MapContent is
		/// built, and a missing array gives an empty sequence.
		/// </summary>
		private static IEnumerable<MapAnnotation> SafeGetNamedMapAnnotations(this JsonObject json, string name)
		{
			var jsonArray = json.SafeGetNamedArray(name);
			if (jsonArray == null) yield break;

			foreach (var jsonValue in jsonArray)
			{
				yield return jsonValue.SafeGetMapAnnotation();
			}
		}

		private static MapContent SafeGetNamedMapContent(this JsonObject json, string name, bool isDownloaded)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return null;

			var mode = contentObject.SafeGetNamedMapMode("type");
			var region = contentObject.SafeGetNamedMapRegion("region");

			var annotations = contentObject.SafeGetNamedMapAnnotations("annotations");

			var contentSize = contentObject.SafeGetNamedSize("size");
			AssetFile assetFile = null;
			var assetObject = contentObject.SafeGetNamedAsset("asset", isDownloaded);

			if (assetObject != null)
			{
				assetFile = new AssetFile(assetObject);

				var thumbnailExtensions = contentObject.SafeGetNamedThumbnailExtensions("thumbnails");
				foreach (var keyValuePair in thumbnailExtensions) assetFile.Add(keyValuePair.Key, keyValuePair.Value);
			}
			bool isEmpty;
			// "is_empty"プロパティがない場合は古い保存形式なので、アセットの有無から決める。
			if (contentObject.ContainsKey("is_empty"))
			{
				isEmpty = contentObject.SafeGetNamedBoolean("is_empty");
			}
			else
			{
				// With no stored flag, map content counts as empty exactly when no asset file was
				// found.
				isEmpty = assetFile == null;
			}

			return new MapContent(isEmpty, contentSize, mode, region, assetFile, annotations.ToList());
		}

		/// <summary>
		/// Background for title and drawn cards; with no object at name, the result is a 640x360
		/// ColorContent with no backcolor set, while a missing "size" alone still keeps the stored
		/// backcolor.
		/// </summary>
		private static ColorContent SafeGetNamedBackgroundContent(this JsonObject json, string name)
		{
			var contentObject = json.SafeGetNamedObject(name);
			if (contentObject == null) return new ColorContent(new Size(640.0, 360.0));

			Size size;
			if (contentObject.ContainsKey("size")) size = contentObject.SafeGetNamedSize("size");
			else size = new Size(640.0, 360.0);// 仮の値。
			var backColor = contentObject.SafeGetNamedColor("backcolor");

			return new ColorContent(size)
			{
				Backcolor = backColor
			};
		}

		#endregion

		#region JSON Deserialize - Metadata

		private static UserTag SafeGetNamedAuthor(this JsonObject json, string name)
		{
			var authorObject = json.SafeGetNamedObject(name);

			if (authorObject == null) return null;

			// A missing author "id" becomes 0.
			var id = authorObject.SafeGetNamedInt64("id", 0);
			var authorName = authorObject.SafeGetNamedString("name");
			return new UserTag(id, authorName);
		}

		#endregion

		#region JSON Deserialize - Cards

		/// <summary>
		/// Must run before a card's content is read, because the video and audio readers take
		/// card.DurationSeconds as their default out point.
		/// </summary>
		private static void ApplyCommonCardProperty(JsonObject frameObject, ICard card, bool isDownloaded)
		{
			var metadataObject = frameObject.SafeGetNamedObject("metadata");
			if (metadataObject != null)
			{
				// Position, author and duration are set only when "metadata" holds an object;
				// otherwise the card keeps the values its constructor gave it.
				card.Position = metadataObject.SafeGetNamedLeftTop("position");

				if (metadataObject.ContainsKey("author"))
				{
					var author = metadataObject.SafeGetNamedAuthor("author");
					card.Author = author;
				}

				// The 5.0-second default applies only when metadata exists but has no "duration".
				card.DurationSeconds = metadataObject.SafeGetNamedNumber("duration", 5.0);
			}

			var gadgetObject = frameObject.SafeGetNamedObject("gadgets");
			if (gadgetObject != null)
			{
				// Each gadget is assigned only when its key is present, so absent keys leave the
				// card's gadget untouched; a present key whose reader finds no object assigns
				// null.
				if (gadgetObject.ContainsKey("title")) card.TitleGadget = gadgetObject.SafeGetNamedTitleGadget("title");
				if (gadgetObject.ContainsKey("drawn")) card.DrawnGadget = gadgetObject.SafeGetNamedDrawnGadget("drawn", isDownloaded);
				if (gadgetObject.ContainsKey("annotations")) card.AnnotationGadget = gadgetObject.SafeGetNamedDrawnGadget("annotations", isDownloaded);
				if (gadgetObject.ContainsKey("transition")) card.TransitionGadget = gadgetObject.SafeGetNamedTransitionGadget("transition");
				if (gadgetObject.ContainsKey("bgm")) card.BgmGadget = gadgetObject.SafeGetNamedBgmGadget("bgm", isDownloaded);
				// The key is read as "naration", spelled exactly as stored.
				if (gadgetObject.ContainsKey("naration")) card.NarrationGadget = gadgetObject.SafeGetNamedNarrationGadget("naration", isDownloaded);
			}
		}

		// 2014/09/24 - Guard for exception when process WebPage card and some MapCard which hasn't DrawnGadget
		private static void EnsureDrawnGadget(ICard card)
		{
			// Must run after the content is assigned, because a missing drawn gadget gets a canvas
			// size derived from card.Content.Size.
			if (card.DrawnGadget == null)
			{
				card.DrawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(card.Content.Size));
				return;
			}

			// Width or height that is NaN, infinite or within 1.0e-10 of zero counts as unusable.
			const double epsilon = 1.0e-10;

			var width = card.DrawnGadget.CanvasSize.Width;
			var height = card.DrawnGadget.CanvasSize.Height;

			if (width.IsNaNOrInfinityOrZero(epsilon) || height.IsNaNOrInfinityOrZero(epsilon))
			{
				// The rebuilt gadget takes a canvas size derived from the content but keeps the
				// existing drawn file.
				card.DrawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(card.Content.Size), card.DrawnGadget.DrawnFile);
			}
		}

		/// <summary>
		/// Every Get*Card builder follows the same fixed order: create from "id", apply common
		/// properties, read content, then ensure the drawn gadget; swapping the last two steps
		/// would size the canvas before any content exists.
		/// </summary>
		private static PictureCard GetPictureCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new PictureCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			card.Content = frameObject.SafeGetNamedPictureContent("content", isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}

		private static VideoCard GetVideoCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new VideoCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			// Passing DurationSeconds here is why ApplyCommonCardProperty has to run first.
			card.Content = frameObject.SafeGetNamedVideoContent("content", card.DurationSeconds, isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}

		private static AudioCard GetAudioCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new AudioCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			// The audio reader also takes the card duration as its default out point.
			card.Content = frameObject.SafeGetNamedAudioContent("content", card.DurationSeconds, isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}
		private static PdfPageCard GetPdfPageCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new PdfPageCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			card.Content = frameObject.SafeGetNamedPdfPageContent("content", isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}

		private static WebPageCard GetWebPageCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new WebPageCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			card.Content = frameObject.SafeGetNamedWebPageContent("content", isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}

		private static MapCard GetMapCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new MapCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			card.Content = frameObject.SafeGetNamedMapContent("content", isDownloaded);

			EnsureDrawnGadget(card);

			return card;
		}

		private static TitleCard GetTitleCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new TitleCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			// Title and drawn cards share the background reader, which ignores isDownloaded
			// because it reads no asset.
			card.Content = frameObject.SafeGetNamedBackgroundContent("content");

			EnsureDrawnGadget(card);

			return card;
		}

		private static DrawnCard GetDrawnCard(JsonObject frameObject, bool isDownloaded)
		{
			var card = new DrawnCard(frameObject.SafeGetNamedGuid("id"));

			ApplyCommonCardProperty(frameObject, card, isDownloaded);
			card.Content = frameObject.SafeGetNamedBackgroundContent("content");

			EnsureDrawnGadget(card);

			return card;
		}
		/// <summary>
		/// JsonObject から CardClip を検索して返します。取得に失敗した時にはnullを返します。
		/// </summary>
		/// <param name="dataObject">通常は "data" の名前のJSON Object が渡されます。</param>
		/// <param name="isDownloaded">アセットがデバイス内に存在するか否か。</param>
		/// <param name="cancellationToken"></param>
		private static CardClip SafeGetCardClip(JsonObject dataObject, bool isDownloaded, CancellationToken cancellationToken)
		{
			// "created_by" is only logged; it does not affect the result.
			var metadataObject = dataObject.SafeGetNamedObject("metadata");
			if (metadataObject != null)
			{
				var createdBy = metadataObject.SafeGetNamedString("created_by");
				Log.DebugFormat("created_by={0}", createdBy);
			}

			// Cards are added in the order of the "frames" array.
			var cardClip = new CardClip();

			var framesArray = dataObject.SafeGetNamedArray("frames");

			if (framesArray != null)
			{
				foreach (var element in framesArray)
				{
					// Cancellation is checked once per element in each of the three loops;
					// throwing here discards the partly built clip.
					cancellationToken.ThrowIfCancellationRequested();

					var elementObject = element.SafeGetObject();
					// Elements that are not objects are skipped without error.
					if (elementObject == null) continue;

					var format = elementObject.SafeGetNamedString("type");
					// An unknown or missing type adds no card, so later connections or group
					// states naming its id are ignored.
					switch (format)
					{
						case "picture":
							cardClip.Add(GetPictureCard(elementObject, isDownloaded));
							break;
						case "pdf":
							cardClip.Add(GetPdfPageCard(elementObject, isDownloaded));
							break;
						case "web":
							cardClip.Add(GetWebPageCard(elementObject, isDownloaded));
							break;
						case "title":
							cardClip.Add(GetTitleCard(elementObject, isDownloaded));
							break;
						case "drawn":
							cardClip.Add(GetDrawnCard(elementObject, isDownloaded));
							break;
						case "video":
							cardClip.Add(GetVideoCard(elementObject, isDownloaded));
							break;
						case "map":
							cardClip.Add(GetMapCard(elementObject, isDownloaded));
							break;
						case "audio":
							cardClip.Add(GetAudioCard(elementObject, isDownloaded));
							break;
						default:
							// unsupported format.
							break;
					}
				}
			}

			// Connections are applied only after every frame is added, so both ends can be found
			// by id; a connection whose endpoint is absent is skipped.
			var connectionsArray = dataObject.SafeGetNamedArray("connections");
			if (connectionsArray != null)
			{
				foreach (var connection in connectionsArray)
				{
					cancellationToken.ThrowIfCancellationRequested();

					var connectionObject = connection.SafeGetObject();
					if (connectionObject == null) continue;

					var fromId = connectionObject.SafeGetNamedGuid("from");
					var toId = connectionObject.SafeGetNamedGuid("to");
					var sameGroup = connectionObject.SafeGetNamedBoolean("as_different_group");

					if (cardClip.ContainsKey(fromId) && cardClip.ContainsKey(toId))
					{
						var fromNode = cardClip[fromId];
						var toNode = cardClip[toId];

						// A true "as_different_group" value selects
						// ConnectingOption.AsDifferentGroup, and false selects Default.
						fromNode.TryConnectTo(toNode, false, sameGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.Default);
					}
				}
			}

			// Group states come last, after cards and connections exist; each entry folds or
			// unfolds the group headed by the card whose id is in "top_of_group", and unknown ids
			// are ignored.
			var groupStatesArray = dataObject.SafeGetNamedArray("group_states");
			if (groupStatesArray != null)
			{
				foreach (var element in groupStatesArray)
				{
					cancellationToken.ThrowIfCancellationRequested();

					var elementObject = element.SafeGetObject();
					if (elementObject == null) continue;

					var topOfGroupId = elementObject.SafeGetNamedGuid("top_of_group");
					var isFolded = elementObject.SafeGetNamedBoolean("is_folded");

					if (cardClip.ContainsKey(topOfGroupId))
					{
						var topOfGroupNode = cardClip[topOfGroupId];
						if (isFolded) topOfGroupNode.FoldGroup();
						else topOfGroupNode.UnfoldGroup();
					}
				}
			}

			return cardClip;
		}

		#endregion

		#region JSON Deserialize - Asynchronous

		/// <summary>
		/// Note entry point: JsonObject.Parse throws on text that is not valid JSON, the version
		/// check runs only when checkCompatibility is true, and a missing "data" object yields an
		/// empty CardClip.
		/// </summary>
		public static async Task<CardClip> DeserializeNoteAsync(IInputStream stream, uint byteLength, bool isDownloaded, bool checkCompatibility, CancellationToken cancellationToken)
		{
			var jsonString = await ReadToEndAsync(stream, byteLength, cancellationToken);

			var json = JsonObject.Parse(jsonString);
			var version = json.SafeGetNamedString("version");
			if (checkCompatibility) NoteFormat.EnsureCompatible(version);

			var format = json.SafeGetNamedString("format");
			// The format comparison ignores case, so "Note" is accepted; any other value, or none,
			// throws NotSupportedException.
			if (!string.Equals(format, "note", StringComparison.OrdinalIgnoreCase)) throw new NotSupportedException();

			Log.DebugFormat("version={0},format={1}", version, format);

			var dataObject = json.SafeGetNamedObject("data");
			if (dataObject == null) return new CardClip();

			return SafeGetCardClip(dataObject, isDownloaded, cancellationToken);
		}

		/// <summary>
		/// Document entry point: the root object itself is treated as the data object, and no
		/// version or format check is made.
		/// </summary>
		public static async Task<CardClip> DeserializeDocumentAsync(IInputStream stream, uint byteLength, bool isDownloaded, CancellationToken cancellationToken)
		{
			var jsonString = await ReadToEndAsync(stream, byteLength, cancellationToken);

			var json = JsonObject.Parse(jsonString);
			var cardClip = SafeGetCardClip(json, isDownloaded, cancellationToken);
			return cardClip;
		}

		#endregion
	}
}
