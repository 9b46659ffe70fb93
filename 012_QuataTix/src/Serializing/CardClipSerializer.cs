/*
 * Turns a CardClip into UTF-8 JSON text and writes it to a Windows output stream, in one of two
 * shapes. Each public method builds the whole JSON string on a thread-pool task, then writes it
 * through a DataWriter. The note form wraps the card data in an envelope with version, format and
 * data keys. The document form writes the bare card data and always passes isUploading as true.
 * CreateCardsValue builds that data in three passes over the clip (frames, connections, group
 * states), and the isUploading flag is passed down to every asset value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Metadata;
using Windows.Data.Json;
using Windows.Storage.Streams;

namespace QuataTix.Serializing
{
	/// <summary>
	/// Stateless: every member is static and builds fresh JSON values on each call, so concurrent
	/// serializations share nothing in this class.
	/// </summary>
	public static class CardClipSerializer
	{
		/// <summary>
		/// The top-level metadata holds one fixed "created_by" entry and does not depend on the
		/// clip.
		/// </summary>
		private static IJsonValue PickMetadata()
		{
			return new JsonObject
			{
				{"created_by", "win".SafeCreateStringValue()}
			};
		}

		/// <summary>
		/// Maps the card's runtime type to the frame's "type" string. The is checks run in order,
		/// so a card matching several of these types gets the first listed; any other ICard throws
		/// ArgumentException. Keep this list and its order in step with PickContent so that type
		/// and content describe the same kind of card.
		/// </summary>
		private static IJsonValue PickContentType(ICard card)
		{
			if (card is PictureCard)
				return "picture".SafeCreateStringValue();
			if (card is VideoCard)
				return "video".SafeCreateStringValue();
			if (card is PdfPageCard)
				return "pdf".SafeCreateStringValue();
			if (card is WebPageCard)
				return "web".SafeCreateStringValue();
			if (card is MapCard)
				return "map".SafeCreateStringValue();
			if (card is TitleCard)
				return "title".SafeCreateStringValue();
			if (card is DrawnCard)
				return "drawn".SafeCreateStringValue();
			if (card is AudioCard)
				return "audio".SafeCreateStringValue();
			throw new ArgumentException("card");
		}

		/// <summary>
		/// Chooses the content builder with the same type tests, in the same order, as
		/// PickContentType. Title and drawn cards share CreateColorContentValue and take no
		/// isUploading flag, because that builder writes only size and background color. An unknown
		/// card type throws.
		/// </summary>
		private static IJsonValue PickContent(ICard card, bool isUploading)
		{
			var pictureCard = card as PictureCard;
			if (pictureCard != null)
				return CreatePictureContentValue(pictureCard.Content, isUploading);

			var videoCard = card as VideoCard;
			if (videoCard != null)
				return CreateVideoContentValue(videoCard.Content, isUploading);

			var pdfPageCard = card as PdfPageCard;
			if (pdfPageCard != null)
				return CreatePdfPageContentValue(pdfPageCard.Content, isUploading);

			var webPageCard = card as WebPageCard;
			if (webPageCard != null)
				return CreateWebPageContentValue(webPageCard.Content, isUploading);

			var mapCard = card as MapCard;
			if (mapCard != null)
				return CreateMapContentValue(mapCard.Content, isUploading);

			var titleCard = card as TitleCard;
			if (titleCard != null)
				return CreateColorContentValue(titleCard.Content);

			var drawnCard = card as DrawnCard;
			if (drawnCard != null)
				return CreateColorContentValue(drawnCard.Content);

			var audioCard = card as AudioCard;
			if (audioCard != null)
				return CreateAudioContentValue(audioCard.Content, isUploading);

			throw new ArgumentException("card");
		}

		/// <summary>
		/// Any value outside the three cases, including integers cast to MapMode, throws instead of
		/// falling back to a default string.
		/// </summary>
		private static IJsonValue CreateMapModeValue(MapMode mode)
		{
			switch (mode)
			{
				case MapMode.Standard:
					return "standard".SafeCreateStringValue();
				case MapMode.Hybrid:
					return "hybrid".SafeCreateStringValue();
				case MapMode.Satellite:
					return "satellite".SafeCreateStringValue();
				default:
					throw new ArgumentOutOfRangeException("mode");
			}
		}

		/// <summary>
		/// Center and span go through the same location encoder, so both have the same JSON shape.
		/// </summary>
		private static IJsonValue CreateMapRegionValue(MapRegion region)
		{
			return new JsonObject
				{
					{"center", region.Center.CreateMapLocationValue()},
					{"span", region.Span.CreateMapLocationValue()}
				};
		}

		/// <summary>
		/// title_auto_generated is the negation of IsTitleModified. A title the user edited is
		/// written as false; an untouched title is written as true.
		/// </summary>
		private static IJsonValue CreateMapAnnotationValue(MapAnnotation annotation)
		{
			return new JsonObject
				{
					{"position", annotation.Location.CreateMapLocationValue()},
					{"title", annotation.Title.SafeCreateStringValue()},
					{"title_auto_generated", JsonValue.CreateBooleanValue(!annotation.IsTitleModified)}
				};
		}

		/// <summary>
		/// Keeps enumeration order. An empty collection yields an empty array, not a missing key.
		/// </summary>
		private static IJsonValue CreateMapAnnotationsValue(IEnumerable<MapAnnotation> annotations)
		{
			var value = new JsonArray();
			foreach (var annotation in annotations)
			{
				value.Add(CreateMapAnnotationValue(annotation));
			}
			return value;
		}

		/// <summary>
		/// region is optional and left out when null, but annotations is always present. asset and
		/// thumbnails are added together, and only when a snapshot file exists.
		/// </summary>
		private static IJsonValue CreateMapContentValue(MapContent content, bool isUploading)
		{
			var jsonObject = new JsonObject
				{
					{"is_empty", JsonValue.CreateBooleanValue(content.IsEmpty)},
					{"type", CreateMapModeValue(content.Mode)},
					{"size", content.Size.CreateSizeValue()}
				};

			if (content.Region != null)
			{
				jsonObject.Add("region", CreateMapRegionValue(content.Region));
			}

			jsonObject.Add("annotations", CreateMapAnnotationsValue(content.Annotations));

			if (content.SnapshotFile != null)
			{
				jsonObject.Add("asset", content.SnapshotFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", content.SnapshotFile.CreateThumbnailExtensionsValue());
			}

			return jsonObject;
		}

		/// <summary>
		/// Video and audio share the size, trim (in_point and out_point in seconds), volume and
		/// mute fields.
		/// </summary>
		private static IJsonValue CreateVideoContentValue(VideoContent content, bool isUploading)
		{
			var jsonObject =
				new JsonObject
					{
						{"size", content.Size.CreateSizeValue()},
						{"in_point", JsonValue.CreateNumberValue(content.InSeconds)},
						{"out_point", JsonValue.CreateNumberValue(content.OutSeconds)},
						{"source_volume", JsonValue.CreateNumberValue(content.Volume)},
						{"is_source_muted", JsonValue.CreateBooleanValue(content.IsMuted)}
					};
			// Without a video file the content is still written, only without asset and
			// thumbnails.
			if (content.VideoFile != null)
			{
				jsonObject.Add("asset", content.VideoFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", content.VideoFile.CreateThumbnailExtensionsValue());
			}
			return jsonObject;
		}

		/// <summary>
		/// Adds a background color to the fields shared with video. Audio writes an asset when a
		/// file exists, but never thumbnails.
		/// </summary>
		private static IJsonValue CreateAudioContentValue(AudioContent content, bool isUploading)
		{
			var jsonObject =
				new JsonObject
					{
						{"size", content.Size.CreateSizeValue()},
						{"in_point", JsonValue.CreateNumberValue(content.InSeconds)},
						{"out_point", JsonValue.CreateNumberValue(content.OutSeconds)},
						{"source_volume", JsonValue.CreateNumberValue(content.Volume)},
						{"is_source_muted", JsonValue.CreateBooleanValue(content.IsMuted)},
						{"backcolor", ColorTranslator.ToColorString(content.Backcolor).SafeCreateStringValue()},
					};
			if (content.AudioFile != null)
			{
				jsonObject.Add("asset", content.AudioFile.Asset.CreateAssetValue(isUploading));
			}
			return jsonObject;
		}

		/// <summary>
		/// Shared by title and drawn cards. It writes only size and background color, with no
		/// asset.
		/// </summary>
		private static IJsonValue CreateColorContentValue(ColorContent content)
		{
			var jsonObject =
				new JsonObject
					{
						{"size", content.Size.CreateSizeValue()},
						{"backcolor", ColorTranslator.ToColorString(content.Backcolor).SafeCreateStringValue()}
					};
			return jsonObject;
		}

		/// <summary>
		/// The uri is written even when no snapshot exists; only asset and thumbnails depend on
		/// SnapshotFile.
		/// </summary>
		private static IJsonValue CreateWebPageContentValue(WebPageContent content, bool isUploading)
		{
			var jsonObject =
				new JsonObject
					{
						{"uri", content.Uri.CreateUriValue()},
						{"size", content.Size.CreateSizeValue()},
					};
			if (content.SnapshotFile != null)
			{
				jsonObject.Add("asset", content.SnapshotFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", content.SnapshotFile.CreateThumbnailExtensionsValue());
			}
			return jsonObject;
		}

		/// <summary>
		/// Writes the size under page_size rather than size, together with PageIndex as page_index.
		/// </summary>
		private static IJsonValue CreatePdfPageContentValue(PdfPageContent content, bool isUploading)
		{
			var jsonObject =
				new JsonObject
					{
						{"page_size", content.Size.CreateSizeValue()},
						{"page_index", JsonValue.CreateNumberValue(content.PageIndex)},
					};
			if (content.PdfFile != null)
			{
				jsonObject.Add("asset", content.PdfFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", content.PdfFile.CreateThumbnailExtensionsValue());
			}
			return jsonObject;
		}

		/// <summary>
		/// The smallest content shape: a size, plus asset and thumbnails when an image file is set.
		/// </summary>
		private static IJsonValue CreatePictureContentValue(PictureContent content, bool isUploading)
		{
			var jsonObject =
				new JsonObject { { "size", content.Size.CreateSizeValue() } };

			if (content.ImageFile != null)
			{
				jsonObject.Add("asset", content.ImageFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", content.ImageFile.CreateThumbnailExtensionsValue());
			}
			return jsonObject;
		}

		/// <summary>
		/// Writes only the author's id (as a number) and name.
		/// </summary>
		private static IJsonValue CreateAuthorValue(UserTag author)
		{
			return
				new JsonObject
				{
					{ "id", JsonValue.CreateNumberValue(author.Id) },
					{ "name", author.Name.SafeCreateStringValue() }
				};
		}

		/// <summary>
		/// Position and duration are always written; author is added only when set.
		/// </summary>
		private static IJsonValue PickFrameMetadata(ICard card)
		{
			var jsonObject =
				new JsonObject
					{
						{"position", card.Position.CreateLeftTopValue()},
						{"duration", JsonValue.CreateNumberValue(card.DurationSeconds)}
					};
			if (card.Author != null)
			{
				jsonObject.Add("author", CreateAuthorValue(card.Author));
			}
			return jsonObject;
		}

		/// <summary>
		/// The text goes through UnityNewLine before encoding. A null gadget becomes JSON null
		/// instead of an omitted key.
		/// </summary>
		private static IJsonValue CreateTitleGadgetValue(TitleGadget titleGadget)
		{
			if (titleGadget == null) return JsonExtension.CreateNullValue();
			return new JsonObject
				{
					{"text", titleGadget.Text.UnityNewLine().SafeCreateStringValue()},
					{"font_size", JsonValue.CreateNumberValue(titleGadget.FontSize)},
					{"forecolor", titleGadget.Forecolor.ToColorString().SafeCreateStringValue()},
					{"h_alignment", titleGadget.HorizontalAlignment.CreateTextAlignmentValue()},
					{"v_alignment", titleGadget.VerticalAlignment.CreateVerticalAlignmentValue()}
				};
		}

		/// <summary>
		/// Used for both the drawn gadget and the annotation gadget, so the two share one JSON
		/// shape: canvas size, plus asset and thumbnails when a file is set.
		/// </summary>
		private static IJsonValue CreateDrawnGadgetValue(DrawnGadget drawnGadget, bool isUploading)
		{
			if (drawnGadget == null) return JsonExtension.CreateNullValue();
			var jsonObject =
				new JsonObject
					{
						{"canvas", drawnGadget.CanvasSize.CreateSizeValue()}
					};

			if (drawnGadget.DrawnFile != null)
			{
				jsonObject.Add("asset", drawnGadget.DrawnFile.Asset.CreateAssetValue(isUploading));
				jsonObject.Add("thumbnails", drawnGadget.DrawnFile.CreateThumbnailExtensionsValue());
			}
			return jsonObject;
		}

		/// <summary>
		/// A frame is a center point plus a scale. A missing start or end becomes JSON null inside
		/// the transition object, so that object always has both keys.
		/// </summary>
		private static IJsonValue CreateTransitionFrameValue(TransitionFrame transitionFrame)
		{
			if (transitionFrame == null) return JsonExtension.CreateNullValue();
			return new JsonObject
				{
					{"center", transitionFrame.Center.CreatePointValue()},
					{"scale", JsonValue.CreateNumberValue(transitionFrame.Scale)}
				};
		}

		private static IJsonValue CreateTransitionGadgetValue(TransitionGadget transitionGadget)
		{
			if (transitionGadget == null) return JsonExtension.CreateNullValue();
			return new JsonObject
				{
					{"start", CreateTransitionFrameValue(transitionGadget.Start)},
					{"end", CreateTransitionFrameValue(transitionGadget.End)}
				};
		}

		/// <summary>
		/// Narration is all or nothing. Without a file, or a file without an asset, the whole
		/// gadget is written as JSON null, even though the start point and volume exist.
		/// </summary>
		private static IJsonValue CreateNarrationGadgetValue(NarrationGadget narrationGadget, bool isUploading)
		{
			if (narrationGadget == null) return JsonExtension.CreateNullValue();
			if (narrationGadget.NarrationFile == null || narrationGadget.NarrationFile.Asset == null) return JsonExtension.CreateNullValue();
			return new JsonObject
				{
					{"start_point", JsonValue.CreateNumberValue(narrationGadget.StartSeconds)},
					{"asset", narrationGadget.NarrationFile.Asset.CreateAssetValue(isUploading)},
					{"source_volume", JsonValue.CreateNumberValue(narrationGadget.SourceVolume)},
					{"is_muted", JsonValue.CreateBooleanValue(narrationGadget.IsMuted)}
				};
		}

		/// <summary>
		/// Same rule as map mode: any value outside the three cases throws.
		/// </summary>
		private static IJsonValue CreateBgmModeValue(BgmMode mode)
		{
			switch (mode)
			{
				case BgmMode.None:
					return "none".SafeCreateStringValue();
				case BgmMode.Continue:
					return "continue".SafeCreateStringValue();
				case BgmMode.New:
					return "new".SafeCreateStringValue();
				default:
					throw new ArgumentOutOfRangeException("mode");
			}
		}

		/// <summary>
		/// play is always written. asset depends only on AudioFile, so a gadget in None mode that
		/// still holds a file writes its asset too.
		/// </summary>
		private static IJsonValue CreateBgmGadgetValue(BgmGadget bgmGadget, bool isUploading)
		{
			if (bgmGadget == null) return JsonExtension.CreateNullValue();
			var jsonObject =
				new JsonObject
					{
						{"play", CreateBgmModeValue(bgmGadget.Mode)}
					};
			if (bgmGadget.AudioFile != null)
			{
				jsonObject.Add("asset", bgmGadget.AudioFile.Asset.CreateAssetValue(isUploading));
			}
			return jsonObject;
		}

		/// <summary>
		/// Gadgets that are absent are left out rather than written as null, so a card with no
		/// gadgets yields an empty object. The narration entry can still be JSON null when its file
		/// or asset is missing.
		/// </summary>
		private static IJsonValue PickGadgets(ICard card, bool isUploading)
		{
			var jsonObject = new JsonObject();
			if (card.TitleGadget != null)
			{
				jsonObject.Add("title", CreateTitleGadgetValue(card.TitleGadget));
			}
			if (card.DrawnGadget != null)
			{
				jsonObject.Add("drawn", CreateDrawnGadgetValue(card.DrawnGadget, isUploading));
			}
			if (card.AnnotationGadget != null)
			{
				jsonObject.Add("annotations", CreateDrawnGadgetValue(card.AnnotationGadget, isUploading));
			}
			if (card.BgmGadget != null)
			{
				jsonObject.Add("bgm", CreateBgmGadgetValue(card.BgmGadget, isUploading));
			}
			if (card.NarrationGadget != null)
			{
				jsonObject.Add("naration", CreateNarrationGadgetValue(card.NarrationGadget, isUploading));
			}
			if (card.TransitionGadget != null)
			{
				jsonObject.Add("transition", CreateTransitionGadgetValue(card.TransitionGadget));
			}
			return jsonObject;
		}

		/// <summary>
		/// Writes one frame per card, in enumeration order. Cancellation is checked before each
		/// card, so a large clip stops between frames with OperationCanceledException. The id uses
		/// the same ToString form of card.Id that connections and group states use to refer to
		/// cards.
		/// </summary>
		private static IJsonValue PickFrames(IEnumerable<ICard> note, bool isUploading, CancellationToken cancellationToken)
		{
			var frames = new JsonArray();
			foreach (var card in note)
			{
				cancellationToken.ThrowIfCancellationRequested();
				var frame = new JsonObject
					{
						{"id", card.Id.ToString().SafeCreateStringValue()},
						{"type", PickContentType(card)},
						{"metadata", PickFrameMetadata(card)},
						{"content", PickContent(card, isUploading)},
						{"gadgets", PickGadgets(card, isUploading)}
					};
				frames.Add(frame);
			}
			return frames;
		}

		/// <summary>
		/// Writes a connection only when the card has a connector whose destination is also in this
		/// clip, so links to cards outside it are dropped. For example, with A connected to B and B
		/// connected to C, where C is absent, one entry is written: from A to B.
		/// </summary>
		private static IJsonValue PickConnections(CardClip note, CancellationToken cancellationToken)
		{
			var connections = new JsonArray();
			foreach (var card in note)
			{
				cancellationToken.ThrowIfCancellationRequested();
				if (card.Connector != null && note.ContainsKey(card.Connector.Destination.Id))
				{
					var connection =
						new JsonObject
							{
								{"from", card.Id.ToString().SafeCreateStringValue()},
								{"to", card.Connector.Destination.Id.ToString().SafeCreateStringValue()},
								{"as_different_group", JsonValue.CreateBooleanValue(card.Connector.AsDifferentGroup)}
							};
					connections.Add(connection);
				}
			}
			return connections;
		}

		/// <summary>
		/// Three of the node states count as a group top; every other state returns false.
		/// </summary>
		private static bool IsTopOfGroup(ICard card)
		{
			var nodeState = card.GetNodeState();
			return nodeState == NodeState.TopOfGroup || nodeState == NodeState.TopOfFoldedGroup || nodeState == NodeState.TopOfFoldedGroupAndConnectingToGroup;
		}

		/// <summary>
		/// Records the fold state only for group tops whose connector destination is in the clip,
		/// using the same membership test as PickConnections.
		/// </summary>
		private static IJsonValue PickGroupStates(CardClip note, CancellationToken cancellationToken)
		{
			var groupStates = new JsonArray();
			foreach (var card in note)
			{
				cancellationToken.ThrowIfCancellationRequested();
				if (IsTopOfGroup(card) && note.ContainsKey(card.Connector.Destination.Id))
				{
					var groupState =
						new JsonObject
							{
								{"top_of_group", card.Id.ToString().SafeCreateStringValue()},
								{"is_folded", JsonValue.CreateBooleanValue(card.IsFolded)}
							};
					groupStates.Add(groupState);
				}
			}
			return groupStates;
		}

		/// <summary>
		/// The three passes run over the same clip one after another. A cancellation in any pass
		/// throws and discards the whole object, so no partial data is returned.
		/// </summary>
		private static IJsonValue CreateCardsValue(CardClip cards, bool isUploading, CancellationToken cancellationToken)
		{
			return
				new JsonObject
					{
						{"metadata", PickMetadata()},
						{"frames", PickFrames(cards, isUploading, cancellationToken)},
						{"connections", PickConnections(cards, cancellationToken)},
						{"group_states", PickGroupStates(cards, cancellationToken)}
					};
		}

		/// <summary>
		/// Builds the JSON on the thread pool so that it stays off the caller's thread. The token
		/// cancels the task if it has not started yet, and the card passes also check it for each
		/// card. The version and format strings are written exactly as given.
		/// </summary>
		private static Task<string> NoteToJsonStringAsync(CardClip cardClip, bool isUploading, CancellationToken cancellationToken)
		{
			return Task.Run(() =>
			{
				var jsonObject = new JsonObject
					{
						{"version", "2.0.0.0".SafeCreateStringValue()},
						{"format", "note".SafeCreateStringValue()},
						{"data", CreateCardsValue(cardClip, isUploading, cancellationToken)}
					};
				return jsonObject.Stringify();
			}, cancellationToken);
		}

		/// <summary>
		/// The same card data as the note form, but without the version and format envelope.
		/// </summary>
		private static Task<string> DocumentToJsonStringAsync(CardClip cardClip, bool isUploading, CancellationToken cancellationToken)
		{
			return Task.Run(() => CreateCardsValue(cardClip, isUploading, cancellationToken).Stringify(), cancellationToken);
		}

		/// <summary>
		/// The JSON is fully built in memory before any byte is written, so a cancellation while it
		/// is being built leaves the stream untouched.
		/// </summary>
		public static async Task SerializeNoteAsync(CardClip cardClip, IOutputStream stream, bool isUploading, CancellationToken cancellationToken)
		{
			var json = await NoteToJsonStringAsync(cardClip, isUploading, cancellationToken);
			using (var writer = new DataWriter(stream))
			{
				writer.UnicodeEncoding = UnicodeEncoding.Utf8;
				writer.WriteString(json);
				await writer.StoreAsync().AsTask(cancellationToken);
				// Detaching before the using block disposes the writer stops that disposal from
				// closing the stream, which stays owned by the caller.
				writer.DetachStream();
			}
		}

		/// <summary>
		/// Always serializes with isUploading set to true; unlike SerializeNoteAsync, the caller
		/// cannot choose the flag.
		/// </summary>
		public static async Task SerializeDocumentAsync(CardClip cardClip, IOutputStream stream, CancellationToken cancellationToken)
		{
			var json = await DocumentToJsonStringAsync(cardClip, true, cancellationToken);
			using (var writer = new DataWriter(stream))
			{
				writer.UnicodeEncoding = UnicodeEncoding.Utf8;
				writer.WriteString(json);
				await writer.StoreAsync().AsTask(cancellationToken);
				// As in SerializeNoteAsync, detaching keeps the caller's stream open after the
				// writer is disposed.
				writer.DetachStream();
			}
		}
	}
}
