/*
 * Turns a CardClip of cards into JSON text and writes it as UTF-8 to a Windows output stream.
 * There are two public entry points. SerializeNoteAsync wraps the card data in an envelope with a
 * version and a "note" format tag and lets the caller choose isUploading. SerializeDocumentAsync
 * writes the bare card data and always passes true. Both build the JSON on a thread-pool task and
 * then write it through a DataWriter. The card data has four sections built by walking the clip in
 * turn: fixed metadata, one frame per card, links between cards, and fold states of group tops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Metadata;

namespace QuataTix.Logic.Serializing
{
    /// <summary>
    /// Stateless: every member is static and no field is kept, so calls share nothing but their
    /// arguments.
    /// </summary>
    public static class CardClipSerializer
    {
        /// <summary>
        /// Header shared by both output shapes; its only entry is a fixed created_by string.
        /// </summary>
        private static IJsonValue PickMetadata()
        {
            var value = new JsonObject();
            value.Add("created_by", JsonExtension.SafeCreateStringValue("win"));
            return value;
        }

        /// <summary>
        /// Maps the runtime card type to the string written as the frame's "type". A card of none
        /// of the eight listed types throws ArgumentException, and PickFrames does not catch it, so
        /// the whole serialization aborts.
        /// </summary>
        private static IJsonValue PickContentType(ICard card)
        {
            if (card is PictureCard)
            {
                return JsonExtension.SafeCreateStringValue("picture");
            }
            if (card is VideoCard)
            {
                return JsonExtension.SafeCreateStringValue("video");
            }
            if (card is PdfPageCard)
            {
                return JsonExtension.SafeCreateStringValue("pdf");
            }
            if (card is WebPageCard)
            {
                return JsonExtension.SafeCreateStringValue("web");
            }
            if (card is MapCard)
            {
                return JsonExtension.SafeCreateStringValue("map");
            }
            if (card is TitleCard)
            {
                return JsonExtension.SafeCreateStringValue("title");
            }
            if (card is DrawnCard)
            {
                return JsonExtension.SafeCreateStringValue("drawn");
            }
            if (card is AudioCard)
            {
                return JsonExtension.SafeCreateStringValue("audio");
            }
            throw new ArgumentException("card");
        }

        /// <summary>
        /// Chooses the content serializer by runtime type, in the same order as PickContentType, so
        /// any card accepted there is accepted here. Title and drawn cards both carry a
        /// ColorContent and get only size and backcolor with no asset, which is why isUploading is
        /// not passed on for them.
        /// </summary>
        private static IJsonValue PickContent(ICard card, bool isUploading)
        {
            var pictureCard = card as PictureCard;
            if (pictureCard != null)
            {
                return CreatePictureContentValue(pictureCard.Content, isUploading);
            }

            var videoCard = card as VideoCard;
            if (videoCard != null)
            {
                return CreateVideoContentValue(videoCard.Content, isUploading);
            }

            var pdfPageCard = card as PdfPageCard;
            if (pdfPageCard != null)
            {
                return CreatePdfPageContentValue(pdfPageCard.Content, isUploading);
            }

            var webPageCard = card as WebPageCard;
            if (webPageCard != null)
            {
                return CreateWebPageContentValue(webPageCard.Content, isUploading);
            }

            var mapCard = card as MapCard;
            if (mapCard != null)
            {
                return CreateMapContentValue(mapCard.Content, isUploading);
            }

            var titleCard = card as TitleCard;
            if (titleCard != null)
            {
                return CreateColorContentValue(titleCard.Content);
            }

            var drawnCard = card as DrawnCard;
            if (drawnCard != null)
            {
                return CreateColorContentValue(drawnCard.Content);
            }

            var audioCard = card as AudioCard;
            if (audioCard != null)
            {
                return CreateAudioContentValue(audioCard.Content, isUploading);
            }

            throw new ArgumentException("card");
        }

        /// <summary>
        /// Unlisted MapMode values throw ArgumentOutOfRangeException rather than falling back to a
        /// default string.
        /// </summary>
        private static IJsonValue CreateMapModeValue(MapMode mode)
        {
            switch (mode)
            {
                case MapMode.Standard:
                    return JsonExtension.SafeCreateStringValue("standard");
                case MapMode.Hybrid:
                    return JsonExtension.SafeCreateStringValue("hybrid");
                case MapMode.Satellite:
                    return JsonExtension.SafeCreateStringValue("satellite");
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        /// <summary>
        /// Center and span both go through the same location serializer, so they share one JSON
        /// shape.
        /// </summary>
        private static IJsonValue CreateMapRegionValue(MapRegion region)
        {
            var value = new JsonObject();
            value.Add("center", MapLocationJsonExtension.CreateMapLocationValue(region.Center));
            value.Add("span", MapLocationJsonExtension.CreateMapLocationValue(region.Span));
            return value;
        }

        private static IJsonValue CreateMapAnnotationValue(MapAnnotation annotation)
        {
            var value = new JsonObject();
            value.Add("position", MapLocationJsonExtension.CreateMapLocationValue(annotation.Location));
            value.Add("title", JsonExtension.SafeCreateStringValue(annotation.Title));
            // The flag is the inverse of IsTitleModified: an annotation whose title was modified
            // is written with title_auto_generated false.
            value.Add("title_auto_generated", JsonValue.CreateBooleanValue(!annotation.IsTitleModified));
            return value;
        }

        /// <summary>
        /// Keeps the enumeration order of the annotations; an empty sequence gives an empty array,
        /// so the key is never missing.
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
        /// is_empty, type, size and annotations are always written. Region is written only when
        /// set, and asset with thumbnails only when a snapshot file exists.
        /// </summary>
        private static IJsonValue CreateMapContentValue(MapContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("is_empty", JsonValue.CreateBooleanValue(content.IsEmpty));
            value.Add("type", CreateMapModeValue(content.Mode));
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            if (content.Region != null)
            {
                value.Add("region", CreateMapRegionValue(content.Region));
            }
            value.Add("annotations", CreateMapAnnotationsValue(content.Annotations));
            if (content.SnapshotFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.SnapshotFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(content.SnapshotFile));
            }
            return value;
        }

        /// <summary>
        /// Video and audio share the in_point, out_point, source_volume and is_source_muted keys.
        /// The video file's asset and thumbnails are added only when a file is attached.
        /// </summary>
        private static IJsonValue CreateVideoContentValue(VideoContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            value.Add("in_point", JsonValue.CreateNumberValue(content.InSeconds));
            value.Add("out_point", JsonValue.CreateNumberValue(content.OutSeconds));
            value.Add("source_volume", JsonValue.CreateNumberValue(content.Volume));
            value.Add("is_source_muted", JsonValue.CreateBooleanValue(content.IsMuted));
            if (content.VideoFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.VideoFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(content.VideoFile));
            }
            return value;
        }

        /// <summary>
        /// Unlike the video variant, audio adds a backcolor string and writes its asset without
        /// thumbnails.
        /// </summary>
        private static IJsonValue CreateAudioContentValue(AudioContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            value.Add("in_point", JsonValue.CreateNumberValue(content.InSeconds));
            value.Add("out_point", JsonValue.CreateNumberValue(content.OutSeconds));
            value.Add("source_volume", JsonValue.CreateNumberValue(content.Volume));
            value.Add("is_source_muted", JsonValue.CreateBooleanValue(content.IsMuted));
            value.Add("backcolor", JsonExtension.SafeCreateStringValue(ColorTranslator.ToColorString(content.Backcolor)));
            if (content.AudioFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.AudioFile.Asset, isUploading));
            }
            return value;
        }

        /// <summary>
        /// The color string comes from ColorTranslator.ToColorString, the same conversion used for
        /// audio backcolor and title forecolor.
        /// </summary>
        private static IJsonValue CreateColorContentValue(ColorContent content)
        {
            var value = new JsonObject();
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            value.Add("backcolor", JsonExtension.SafeCreateStringValue(ColorTranslator.ToColorString(content.Backcolor)));
            return value;
        }

        /// <summary>
        /// uri and size are always written; asset and thumbnails only when a snapshot file exists.
        /// </summary>
        private static IJsonValue CreateWebPageContentValue(WebPageContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("uri", JsonExtension.CreateUriValue(content.Uri));
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            if (content.SnapshotFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.SnapshotFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(content.SnapshotFile));
            }
            return value;
        }

        /// <summary>
        /// Uses page_size rather than size as the key for the content size, alongside the
        /// page_index number.
        /// </summary>
        private static IJsonValue CreatePdfPageContentValue(PdfPageContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("page_size", JsonExtension.CreateSizeValue(content.Size));
            value.Add("page_index", JsonValue.CreateNumberValue(content.PageIndex));
            if (content.PdfFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.PdfFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(content.PdfFile));
            }
            return value;
        }

        private static IJsonValue CreatePictureContentValue(PictureContent content, bool isUploading)
        {
            var value = new JsonObject();
            value.Add("size", JsonExtension.CreateSizeValue(content.Size));
            if (content.ImageFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(content.ImageFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(content.ImageFile));
            }
            return value;
        }

        /// <summary>
        /// Writes the author's numeric id and name as a small object nested under the frame
        /// metadata.
        /// </summary>
        private static IJsonValue CreateAuthorValue(UserTag author)
        {
            var value = new JsonObject();
            value.Add("id", JsonValue.CreateNumberValue(author.Id));
            value.Add("name", JsonExtension.SafeCreateStringValue(author.Name));
            return value;
        }

        /// <summary>
        /// Per-frame metadata: the card's left-top position and duration in seconds, plus an author
        /// object only when the card has one.
        /// </summary>
        private static IJsonValue PickFrameMetadata(ICard card)
        {
            var value = new JsonObject();
            value.Add("position", JsonExtension.CreateLeftTopValue(card.Position));
            value.Add("duration", JsonValue.CreateNumberValue(card.DurationSeconds));
            if (card.Author != null)
            {
                value.Add("author", CreateAuthorValue(card.Author));
            }
            return value;
        }

        /// <summary>
        /// PickGadgets checks for null before calling, so the JSON null branch is not reached from
        /// there. The text passes through EnvironmentHelper.UnityNewLine before it is written;
        /// alignments use the shared JsonExtension converters.
        /// </summary>
        private static IJsonValue CreateTitleGadgetValue(TitleGadget titleGadget)
        {
            if (titleGadget == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("text", JsonExtension.SafeCreateStringValue(EnvironmentHelper.UnityNewLine(titleGadget.Text)));
            value.Add("font_size", JsonValue.CreateNumberValue(titleGadget.FontSize));
            value.Add("forecolor", JsonExtension.SafeCreateStringValue(ColorTranslator.ToColorString(titleGadget.Forecolor)));
            value.Add("h_alignment", JsonExtension.CreateTextAlignmentValue(titleGadget.HorizontalAlignment));
            value.Add("v_alignment", JsonExtension.CreateVerticalAlignmentValue(titleGadget.VerticalAlignment));
            return value;
        }

        /// <summary>
        /// Serves both the drawn and the annotations gadget of a card. canvas is always written;
        /// asset and thumbnails only when a drawn file exists.
        /// </summary>
        private static IJsonValue CreateDrawnGadgetValue(DrawnGadget drawnGadget, bool isUploading)
        {
            if (drawnGadget == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("canvas", JsonExtension.CreateSizeValue(drawnGadget.CanvasSize));
            if (drawnGadget.DrawnFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(drawnGadget.DrawnFile.Asset, isUploading));
                value.Add("thumbnails", AssetJsonExtension.CreateThumbnailExtensionsValue(drawnGadget.DrawnFile));
            }
            return value;
        }

        /// <summary>
        /// A missing frame becomes a JSON null, so the parent's start or end key is still present.
        /// </summary>
        private static IJsonValue CreateTransitionFrameValue(TransitionFrame transitionFrame)
        {
            if (transitionFrame == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("center", JsonExtension.CreatePointValue(transitionFrame.Center));
            value.Add("scale", JsonValue.CreateNumberValue(transitionFrame.Scale));
            return value;
        }

        private static IJsonValue CreateTransitionGadgetValue(TransitionGadget transitionGadget)
        {
            if (transitionGadget == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("start", CreateTransitionFrameValue(transitionGadget.Start));
            value.Add("end", CreateTransitionFrameValue(transitionGadget.End));
            return value;
        }

        /// <summary>
        /// Gives JSON null not only for a null gadget but also when the narration file or its asset
        /// is missing. A card with an empty narration gadget is therefore written with a null entry
        /// rather than with a start_point alone.
        /// </summary>
        private static IJsonValue CreateNarrationGadgetValue(NarrationGadget narrationGadget, bool isUploading)
        {
            if (narrationGadget == null)
            {
                return JsonExtension.CreateNullValue();
            }
            if (narrationGadget.NarrationFile == null || narrationGadget.NarrationFile.Asset == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("start_point", JsonValue.CreateNumberValue(narrationGadget.StartSeconds));
            value.Add("asset", AssetJsonExtension.CreateAssetValue(narrationGadget.NarrationFile.Asset, isUploading));
            return value;
        }

        /// <summary>
        /// Unlisted BgmMode values throw ArgumentOutOfRangeException, aborting the serialization.
        /// </summary>
        private static IJsonValue CreateBgmModeValue(BgmMode mode)
        {
            switch (mode)
            {
                case BgmMode.None:
                    return JsonExtension.SafeCreateStringValue("none");
                case BgmMode.Continue:
                    return JsonExtension.SafeCreateStringValue("continue");
                case BgmMode.New:
                    return JsonExtension.SafeCreateStringValue("new");
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        /// <summary>
        /// play is always written; asset only when an audio file is attached, with no thumbnails.
        /// </summary>
        private static IJsonValue CreateBgmGadgetValue(BgmGadget bgmGadget, bool isUploading)
        {
            if (bgmGadget == null)
            {
                return JsonExtension.CreateNullValue();
            }

            var value = new JsonObject();
            value.Add("play", CreateBgmModeValue(bgmGadget.Mode));
            if (bgmGadget.AudioFile != null)
            {
                value.Add("asset", AssetJsonExtension.CreateAssetValue(bgmGadget.AudioFile.Asset, isUploading));
            }
            return value;
        }

        /// <summary>
        /// Each gadget key appears only when the card has that gadget, so an empty object means no
        /// gadgets. The narration key is spelled as written here, and changing it changes the
        /// output format.
        /// </summary>
        private static IJsonValue PickGadgets(ICard card, bool isUploading)
        {
            var value = new JsonObject();
            if (card.TitleGadget != null)
            {
                value.Add("title", CreateTitleGadgetValue(card.TitleGadget));
            }
            if (card.DrawnGadget != null)
            {
                value.Add("drawn", CreateDrawnGadgetValue(card.DrawnGadget, isUploading));
            }
            if (card.AnnotationGadget != null)
            {
                value.Add("annotations", CreateDrawnGadgetValue(card.AnnotationGadget, isUploading));
            }
            if (card.BgmGadget != null)
            {
                value.Add("bgm", CreateBgmGadgetValue(card.BgmGadget, isUploading));
            }
            if (card.NarrationGadget != null)
            {
                value.Add("naration", CreateNarrationGadgetValue(card.NarrationGadget, isUploading));
            }
            if (card.TransitionGadget != null)
            {
                value.Add("transition", CreateTransitionGadgetValue(card.TransitionGadget));
            }
            return value;
        }

        /// <summary>
        /// Builds one frame object per card in the order the clip enumerates them. Cancellation is
        /// checked before each card, so a cancelled token raises OperationCanceledException out of
        /// the Task.Run body and no partial JSON is returned. Ids are written via Id.ToString(),
        /// the same form used later for from, to and top_of_group.
        /// </summary>
        private static IJsonValue PickFrames(IEnumerable<ICard> note, bool isUploading, CancellationToken cancellationToken)
        {
            var value = new JsonArray();
            foreach (var card in note)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var cardValue = new JsonObject();
                cardValue.Add("id", JsonExtension.SafeCreateStringValue(card.Id.ToString()));
                cardValue.Add("type", PickContentType(card));
                cardValue.Add("metadata", PickFrameMetadata(card));
                cardValue.Add("content", PickContent(card, isUploading));
                cardValue.Add("gadgets", PickGadgets(card, isUploading));
                value.Add(cardValue);
            }
            return value;
        }

        private static IJsonValue PickConnections(CardClip note, CancellationToken cancellationToken)
        {
            var value = new JsonArray();
            foreach (var card in note)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Skips cards with no next link and links whose target is not in this clip, so
                // every written connection joins two frames of the same output. Example: in a clip
                // of A and B where A links to C outside it, nothing is written for A.
                if (card.Next == null || note.ContainsKey(card.Next.Outlet.Id) == false)
                {
                    continue;
                }

                var childValue = new JsonObject();
                childValue.Add("from", JsonExtension.SafeCreateStringValue(card.Id.ToString()));
                childValue.Add("to", JsonExtension.SafeCreateStringValue(card.Next.Outlet.Id.ToString()));
                // AsDifferentGroup is read through the IEndPoint interface, so the cast is needed
                // to reach it.
                childValue.Add("as_different_group", JsonValue.CreateBooleanValue(((IEndPoint)card.Next).AsDifferentGroup));
                value.Add(childValue);
            }
            return value;
        }

        /// <summary>
        /// A card counts as the top of a group when its node state is Leaf, Router or Core; any
        /// other state does not.
        /// </summary>
        private static bool IsTopOfGroup(ICard card)
        {
            var state = card.GetNodeState();
            return state == NodeState.Leaf || state == NodeState.Router || state == NodeState.Core;
        }

        private static IJsonValue PickGroupStates(CardClip note, CancellationToken cancellationToken)
        {
            var value = new JsonArray();
            foreach (var card in note)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Because || short-circuits, the ContainsKey test runs only for group tops. It
                // reads card.Next, so an entry is written only when the top's next card lies in
                // this clip.
                if (IsTopOfGroup(card) == false || note.ContainsKey(card.Next.Outlet.Id) == false)
                {
                    continue;
                }

                var childValue = new JsonObject();
                childValue.Add("top_of_group", JsonExtension.SafeCreateStringValue(card.Id.ToString()));
                childValue.Add("is_folded", JsonValue.CreateBooleanValue(card.IsFolded));
                value.Add(childValue);
            }
            return value;
        }

        /// <summary>
        /// Builds the enveloped note JSON first and only then opens the writer, so nothing reaches
        /// the stream if building fails or is cancelled.
        /// </summary>
        public static async Task SerializeNoteAsync(CardClip cardClip, IOutputStream stream, bool isUploading, CancellationToken cancellationToken)
        {
            var json = await NoteToJsonStringAsync(cardClip, isUploading, cancellationToken);

            using (var writer = new DataWriter(stream))
            {
                // Sets UTF-8 explicitly so WriteString encodes the JSON text as UTF-8 bytes.
                writer.UnicodeEncoding = UnicodeEncoding.Utf8;
                writer.WriteString(json);
                // StoreAsync commits the buffered bytes to the stream; passing the token through
                // AsTask lets the write be cancelled too.
                await writer.StoreAsync().AsTask(cancellationToken);
                // Detaching before the using block disposes the writer keeps the caller's stream
                // open, because disposing an attached DataWriter also closes its stream.
                writer.DetachStream();
            }
        }

        /// <summary>
        /// Walks the clip three times, once per section, in the order frames, connections, group
        /// states; each walk checks the token per card.
        /// </summary>
        private static IJsonValue CreateCardsValue(CardClip cards, bool isUploading, CancellationToken cancellationToken)
        {
            var value = new JsonObject();
            value.Add("metadata", PickMetadata());
            value.Add("frames", PickFrames(cards, isUploading, cancellationToken));
            value.Add("connections", PickConnections(cards, cancellationToken));
            value.Add("group_states", PickGroupStates(cards, cancellationToken));
            return value;
        }

        /// <summary>
        /// Runs the whole JSON build on a thread-pool task and returns the Stringify result. The
        /// envelope's version and format strings are fixed, and the card data sits under data.
        /// </summary>
        private static Task<string> NoteToJsonStringAsync(CardClip cardClip, bool isUploading, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var value = new JsonObject();
                value.Add("version", JsonExtension.SafeCreateStringValue("2.0.0.0"));
                value.Add("format", JsonExtension.SafeCreateStringValue("note"));
                value.Add("data", CreateCardsValue(cardClip, isUploading, cancellationToken));
                return value.Stringify();
            }, cancellationToken);
        }

        /// <summary>
        /// Produces the same card data as the note path but without the version and format
        /// envelope.
        /// </summary>
        private static Task<string> DocumentToJsonStringAsync(CardClip cardClip, bool isUploading, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var value = CreateCardsValue(cardClip, isUploading, cancellationToken);
                return value.Stringify();
            }, cancellationToken);
        }

        /// <summary>
        /// Same write sequence as SerializeNoteAsync, but without the envelope and with isUploading
        /// fixed to true for every asset.
        /// </summary>
        public static async Task SerializeDocumentAsync(CardClip cardClip, IOutputStream stream, CancellationToken cancellationToken)
        {
            var json = await DocumentToJsonStringAsync(cardClip, true, cancellationToken);

            using (var writer = new DataWriter(stream))
            {
                writer.UnicodeEncoding = UnicodeEncoding.Utf8;
                writer.WriteString(json);
                await writer.StoreAsync().AsTask(cancellationToken);
                writer.DetachStream();
            }
        }
    }
}
