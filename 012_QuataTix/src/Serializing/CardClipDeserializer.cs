/*
 * Reads a UTF-8 JSON note or document from a stream and builds a CardClip of cards from it. Each
 * public entry point reads the bytes through ReadToEndAsync and parses them, then hands the data
 * object to SafeGetCardClip. SafeGetCardClip dispatches each entry of "frames" on its "type" to a
 * Get*Card builder, which reads the GUID id, applies shared metadata and gadgets, reads the
 * type-specific content through the SafeGetNamed* extension methods and finally ensures a drawn
 * gadget. Cards are added first, then "connections" link them by id, then "group_states" fold or
 * unfold groups; connections and group states only affect cards already in the clip. The
 * isDownloaded flag is passed down unchanged to every asset lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Metadata;


namespace QuataTix.Serializing
{
    /// <summary>
    /// Stateless extension-method parser; only DeserializeNoteAsync and DeserializeDocumentAsync
    /// are public, and every other member is a step they reach through SafeGetCardClip.
    /// </summary>
    public static class CardClipDeserializer
    {
        /// <summary>
        /// Reads up to byteLength bytes and decodes them as UTF-8; the caller keeps ownership of
        /// the stream, so it is detached before the reader is disposed.
        /// </summary>
        private static async Task<string> ReadToEndAsync( IInputStream stream, uint byteLength, CancellationToken cancellationToken )
        {
            using (var sr = new DataReader(stream))
            {
                try
                {
                    sr.UnicodeEncoding = UnicodeEncoding.Utf8;
                    // LoadAsync may load fewer bytes than requested, so the count it returns, not
                    // byteLength, is what ReadString decodes; the token cancels the load through
                    // AsTask.
                    var len = await sr.LoadAsync(byteLength).AsTask(cancellationToken);
                    return sr.ReadString(len);
                }
                finally
                {
                    // Without DetachStream, disposing the DataReader would also close the caller's
                    // input stream; the finally block detaches it even when loading or decoding
                    // throws.
                    sr.DetachStream();
                }
            }
        }

        #region json JsonObject から domain object を取り出す拡張メソッド

        #region gadget

        /// <summary>
        /// Returns null when the named object is absent, otherwise a TitleGadget whose text, font
        /// size, color and both alignments are each read by their own helper.
        /// </summary>
        private static TitleGadget SafeGetNamedTitleGadget(this JsonObject json, string name)
        {
            var titleObject = json.SafeGetNamedObject(name);
            if (titleObject == null)
            {
                return null;
            }
            var text = titleObject.SafeGetNamedString("text");
            var font_size = titleObject.SafeGetNamedNumber("font_size");
            var forecolor = titleObject.SafeGetNamedColor("forecolor");
            var h_alignment = titleObject.SafeGetNamedTextAlignment("h_alignment");
            var v_alignment = titleObject.SafeGetNamedVerticalAlignment("v_alignment");
            return new TitleGadget()
            {
                Text = text,
                FontSize = font_size,
                Forecolor = forecolor,
                HorizontalAlignment = h_alignment,
                VerticalAlignment = v_alignment
            };
        }

        /// <summary>
        /// Builds a DrawnGadget from the canvas size and an optional SVG asset; callers only reach
        /// it after confirming the key exists, and thumbnails are attached only when an asset was
        /// found.
        /// </summary>
        private static DrawnGadget SafeGetNamedDrawnGadget(this JsonObject json, string name, bool isDownloaded)
        {
            var gadgetObject = json.SafeGetNamedObject(name);
            var canvasSize = gadgetObject.SafeGetNamedSize("canvas");
            AssetFile svgAsset = null;
            var asset = gadgetObject.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                svgAsset = new AssetFile(asset, 0, true);
                foreach (var item in gadgetObject.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    svgAsset.Add(item.Key, item.Value);
                }
            }
            return new DrawnGadget(canvasSize, svgAsset);
        }

        /// <summary>
        /// Returns null when the object is absent. The "play" string must be exactly "none",
        /// "continue" or "new"; any other value, including a missing one, throws
        /// ArgumentOutOfRangeException, which aborts the whole deserialization.
        /// </summary>
        private static BgmGadget SafeGetNamedBgmGadget(this JsonObject json, string name, bool isDownloaded)
        {
            var gadget = json.SafeGetNamedObject(name);
            if (gadget == null)
            {
                return null;
            }
            var str = gadget.SafeGetNamedString("play");
            BgmMode bgmMode;
            switch (str)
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
            // Unlike picture-like assets, audio assets are built with false as the third argument
            // and get no thumbnails.
            AssetFile audioAsset = null;
            var asset = gadget.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                audioAsset = new AssetFile(asset, 0, false);
            }
            return new BgmGadget()
            {
                Mode = bgmMode,
                AudioFile = audioAsset
            };
        }

        /// <summary>
        /// Returns null when the object is absent; start_point, the optional audio asset,
        /// source_volume (1 is supplied as its default) and the mute flag are read independently.
        /// </summary>
        private static NarrationGadget SafeGetNamedNarrationGadget(this JsonObject json, string name, bool isDownloaded)
        {
            var naration = json.SafeGetNamedObject(name);
            if (naration == null)
            {
                return null;
            }
            var start = naration.SafeGetNamedNumber("start_point");
            AssetFile audioAsset = null;
            var asset = naration.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                audioAsset = new AssetFile(asset, 0, false);
            }
            var volume = naration.SafeGetNamedFloat32("source_volume", 1f);
            var isMuted = naration.SafeGetNamedBoolean("is_muted");
            return new NarrationGadget()
            {
                NarrationFile = audioAsset,
                StartSeconds = start,
                SourceVolume = volume,
                IsMuted = isMuted
            };
        }

        /// <summary>
        /// A transition frame is a center point plus a scale; returns null when the named object is
        /// absent.
        /// </summary>
        private static TransitionFrame SafeGetNamedTransitionFrame(this JsonObject json, string name)
        {
            var frame = json.SafeGetNamedObject(name);
            if (frame == null)
            {
                return null;
            }
            var center = frame.SafeGetNamedPoint("center");
            var scale = frame.SafeGetNamedNumber("scale");
            return new TransitionFrame(center, scale);
        }

        /// <summary>
        /// Start and end frames are read separately, so either can be null while the other is
        /// present.
        /// </summary>
        private static TransitionGadget SafeGetNamedTransitionGadget(this JsonObject json, string name)
        {
            var transition = json.SafeGetNamedObject(name);
            if (transition == null)
            {
                return null;
            }
            // Called with static-method syntax on the nested object; this is the same extension
            // method as transition.SafeGetNamedTransitionFrame("start").
            var start = SafeGetNamedTransitionFrame(transition, "start");
            var end = SafeGetNamedTransitionFrame(transition, "end");
            return new TransitionGadget
            {
                Start = start,
                End = end
            };
        }

        #endregion

        #region content

        /// <summary>
        /// Returns null when absent; otherwise a PictureContent from its size and an optional
        /// asset, with thumbnail entries copied into the asset only when the asset exists.
        /// </summary>
        private static PictureContent SafeGetNamedPictureContent(this JsonObject json, string name, bool isDownloaded)
        {
            var content = json.SafeGetNamedObject(name);
            if (content == null)
            {
                return null;
            }
            var size = content.SafeGetNamedSize("size");
            AssetFile pictureAsset = null;
            var asset = content.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                pictureAsset = new AssetFile(asset, 0, true);
                foreach (var item in content.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    pictureAsset.Add(item.Key, item.Value);
                }
            }
            return new PictureContent(size, pictureAsset);
        }

        /// <summary>
        /// The duration argument is the card's DurationSeconds and is supplied as the default for
        /// out_point, so a clip without out_point ends at the card's duration; for example metadata
        /// duration 8 and no out_point gives an out point of 8. in_point uses the helper's own
        /// default and source_volume defaults to 1.0.
        /// </summary>
        private static VideoContent SafeGetNamedVideoContent(this JsonObject json, string name, double duration, bool isDownloaded)
        {
            var content = json.SafeGetNamedObject(name);
            if (content == null)
            {
                return null;
            }
            var size = content.SafeGetNamedSize("size");
            var inPoint = content.SafeGetNamedNumber("in_point");
            var outPoint = content.SafeGetNamedNumber("out_point", duration);
            var sourceVolume = content.SafeGetNamedNumber("source_volume", 1.0);
            var isSourceMuted = content.SafeGetNamedBoolean("is_source_muted");
            AssetFile videoAsset = null;
            var asset = content.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                videoAsset = new AssetFile(asset, 0, true);
                foreach (var item in content.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    videoAsset.Add(item.Key, item.Value);
                }
            }
            return new VideoContent(size, inPoint, outPoint, sourceVolume, isSourceMuted, videoAsset);
        }

        /// <summary>
        /// Same trimming and volume fields as video content plus a background color; the audio
        /// asset takes false as its third argument and no thumbnails are attached.
        /// </summary>
        private static AudioContent SafeGetNamedAudioContent(this JsonObject json, string name, double duration, bool isDownloaded)
        {
            var content = json.SafeGetNamedObject(name);
            if (content == null)
            {
                return null;
            }
            var size = content.SafeGetNamedSize("size");
            var inPoint = content.SafeGetNamedNumber("in_point");
            var outPoint = content.SafeGetNamedNumber("out_point", duration);
            var sourceVolume = content.SafeGetNamedNumber("source_volume", 1.0);
            var isSourceMuted = content.SafeGetNamedBoolean("is_source_muted");
            var backcolor = content.SafeGetNamedColor("backcolor");
            AssetFile audioAsset = null;
            var asset = content.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                audioAsset = new AssetFile(asset, 0, false);
            }
            return new AudioContent(size, backcolor, inPoint, outPoint, sourceVolume, isSourceMuted, audioAsset);
        }

        /// <summary>
        /// Returns null when absent. Page size comes from "page_size" rather than "size", and the
        /// page index is also passed to the AssetFile so the asset refers to that page.
        /// </summary>
        private static PdfPageContent SafeGetNamedPdfPageContent(this JsonObject json, string name, bool isDownloaded)
        {
            var content = json.SafeGetNamedObject(name);
            if (content == null)
            {
                return null;
            }
            var size = content.SafeGetNamedSize("page_size");
            // page_index is read with the raw indexer and GetNumber instead of a Safe helper, then
            // rounded and cast; Math.Round uses banker's rounding by default, so 2.6 becomes 3 but
            // 2.5 becomes 2.
            uint pageIndex = (uint)Math.Round(content["page_index"].GetNumber());
            AssetFile pdfPageAsset = null;
            var asset = content.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                pdfPageAsset = new AssetFile(asset, pageIndex, true);
                foreach (var item in content.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    pdfPageAsset.Add(item.Key, item.Value);
                }
            }
            return new PdfPageContent(size, pageIndex, pdfPageAsset);
        }

        /// <summary>
        /// Returns null when absent; otherwise a WebPageContent built from the uri, size and
        /// optional asset with its thumbnails.
        /// </summary>
        private static WebPageContent SafeGetNamedWebPageContent(this JsonObject json, string name, bool isDownloaded)
        {
            var content = json.SafeGetNamedObject(name);
            if (content == null)
            {
                return null;
            }
            var uri = content.SafeGetNamedUri("uri");
            var size = content.SafeGetNamedSize("size");
            AssetFile webPageAsset = null;
            var asset = content.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                webPageAsset = new AssetFile(asset, 0, true);
                foreach (var item in content.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    webPageAsset.Add(item.Key, item.Value);
                }
            }
            return new WebPageContent(uri, size, webPageAsset);
        }

        /// <summary>
        /// Maps the three known strings to their MapMode; any other value, including a missing one,
        /// falls back to Standard.
        /// </summary>
        private static MapMode SafeGetNamedMapMode(this JsonObject json, string name)
        {
            switch (json.SafeGetNamedString(name))
            {
                case "standard":
                    return MapMode.Standard;
                case "hybrid":
                    return MapMode.Hybrid;
                case "satellite":
                    return MapMode.Satellite;
                default:
                    return MapMode.Standard;
            }
        }

        /// <summary>
        /// An absent region yields a region whose center and span are both (0, 0) rather than null,
        /// so map content always carries a region.
        /// </summary>
        private static MapRegion SafeGetNamedMapRegion(this JsonObject json, string name)
        {
            var regionObject = json.SafeGetNamedObject(name);
            if (regionObject == null)
            {
                return new MapRegion(new MapLocation(0, 0), new MapLocation(0, 0));
            }
            var center = regionObject.SafeGetNamedMapLocation("center");
            var span = regionObject.SafeGetNamedMapLocation("span");
            return new MapRegion(center, span);
        }

        /// <summary>
        /// A value that is not a JSON object yields a default MapAnnotation instead of being
        /// dropped, so the annotation count always matches the array length.
        /// </summary>
        private static MapAnnotation SafeGetMapAnnotation(this IJsonValue jsonValue)
        {
            var jsonObject = jsonValue.SafeGetObject();
            if (jsonObject == null)
            {
                return new MapAnnotation();
            }
            var position = jsonObject.SafeGetNamedMapLocation("position");
            var title = jsonObject.SafeGetNamedString("title");
            // The stored flag is the inverse of the JSON one: title_auto_generated true means
            // IsTitleModified false, and false means true.
            var isTitleModified = !jsonObject.SafeGetNamedBoolean("title_auto_generated");
            return new MapAnnotation
            {
                Location = position,
                Title = title,
                IsTitleModified = isTitleModified
            };
        }

        /// <summary>
        /// Lazy iterator that yields nothing when the array is absent; it is only enumerated when
        /// SafeGetNamedMapContent calls ToList.
        /// </summary>
        private static IEnumerable<MapAnnotation> SafeGetNamedMapAnnotations(this JsonObject json, string name)
        {
            var array = json.SafeGetNamedArray(name);
            if (array == null)
            {
                yield break;
            }
            foreach (var jsonValue in array)
            {
                yield return jsonValue.SafeGetMapAnnotation();
            }
            yield break;
        }

        /// <summary>
        /// Returns null when absent; collects mode, region, annotations, size and the optional map
        /// image with its thumbnails into a MapContent.
        /// </summary>
        private static MapContent SafeGetNamedMapContent(this JsonObject json, string name, bool isDownloaded)
        {
            var jsonObject = json.SafeGetNamedObject(name);
            if (jsonObject == null)
            {
                return null;
            }
            var mapMode = jsonObject.SafeGetNamedMapMode("type");
            var mapRegion = jsonObject.SafeGetNamedMapRegion("region");
            var mapAnnotations = jsonObject.SafeGetNamedMapAnnotations("annotations");
            var size = jsonObject.SafeGetNamedSize("size");
            AssetFile mapImageFile = null;
            var asset = jsonObject.SafeGetNamedAsset("asset", isDownloaded);
            if (asset != null)
            {
                mapImageFile = new AssetFile(asset, 0, true);
                foreach (var item in jsonObject.SafeGetNamedThumbnailExtensions("thumbnails"))
                {
                    mapImageFile.Add(item.Key, item.Value);
                }
            }
            // An explicit is_empty key wins; without it the map counts as empty exactly when no
            // image asset was found.
            var isEmpty = ( jsonObject.ContainsKey("is_empty") ) ?
                          jsonObject.SafeGetNamedBoolean("is_empty") :
                          mapImageFile == null;
            return new MapContent(isEmpty, size, mapMode, mapRegion, mapImageFile, mapAnnotations.ToList());
        }

        /// <summary>
        /// Title and drawn cards use a plain color background. Both a missing object and a missing
        /// size fall back to 640 by 360, so the content always has a size for EnsureDrawnGadget.
        /// </summary>
        private static ColorContent SafeGetNamedBackgroundContent(this JsonObject json, string name)
        {
            var bkg = json.SafeGetNamedObject(name);
            if (bkg == null)
            {
                return new ColorContent(new Size(640, 360));
            }
            var size = (bkg.ContainsKey("size")) ? bkg.SafeGetNamedSize("size") : new Size(640, 360); 
            var backcolor = bkg.SafeGetNamedColor("backcolor");
            return new ColorContent(size)
            {
                Backcolor = backcolor
            };
        }

        #endregion

        /// <summary>
        /// Returns null when absent; otherwise a UserTag from the numeric id and display name, with
        /// null passed as the third argument.
        /// </summary>
        private static UserTag SafeGetNamedAuthor(this JsonObject json, string name)
        {
            var authorObject = json.SafeGetNamedObject(name);
            if (authorObject == null)
            {
                return null;
            }
            var id = authorObject.SafeGetNamedInt64("id");
            var userName = authorObject.SafeGetNamedString("name");
            return new UserTag( id, userName, null );
        }

        #endregion

        #region frame object から各カードを取り出すメソッド

        /// <summary>
        /// Fills the fields shared by every card type. Position and duration are only set when a
        /// metadata object exists, and author and each gadget only when their key is present, so
        /// otherwise the card keeps the values it was constructed with.
        /// </summary>
        private static void ApplyCommonCardProperty(JsonObject frameObject, ICard card, bool isDownloaded)
        {
            var metadataObject = frameObject.SafeGetNamedObject("metadata");
            if (metadataObject != null)
            {
                card.Position = metadataObject.SafeGetNamedLeftTop("position");
                if (metadataObject.ContainsKey("author"))
                {
                    var author = metadataObject.SafeGetNamedAuthor("author");
                    card.Author = author;
                }
                // Duration defaults to 5.0 when metadata exists without it; the video and audio
                // builders read this value afterwards as the default out point.
                card.DurationSeconds = metadataObject.SafeGetNamedNumber("duration", 5.0);
            }
            var gadgetsObject = frameObject.SafeGetNamedObject("gadgets");
            if (gadgetsObject != null)
            {
                if (gadgetsObject.ContainsKey("title"))
                {
                    card.TitleGadget = gadgetsObject.SafeGetNamedTitleGadget("title");
                }
                if (gadgetsObject.ContainsKey("drawn"))
                {
                    card.DrawnGadget = gadgetsObject.SafeGetNamedDrawnGadget("drawn", isDownloaded);
                }
                if (gadgetsObject.ContainsKey("annotations"))
                {
                    // The "annotations" gadget has the same JSON shape as "drawn" and is parsed by
                    // the same helper, but it is stored as the card's AnnotationGadget.
                    card.AnnotationGadget = gadgetsObject.SafeGetNamedDrawnGadget("annotations", isDownloaded);
                }
                if (gadgetsObject.ContainsKey("transition"))
                {
                    card.TransitionGadget = gadgetsObject.SafeGetNamedTransitionGadget("transition");
                }
                if (gadgetsObject.ContainsKey("bgm"))
                {
                    card.BgmGadget = gadgetsObject.SafeGetNamedBgmGadget("bgm", isDownloaded);
                }
                if (gadgetsObject.ContainsKey("naration"))
                {
                    card.NarrationGadget = gadgetsObject.SafeGetNamedNarrationGadget("naration", isDownloaded);
                }
            }
        }

        /// <summary>
        /// Guarantees a usable drawn gadget after parsing. A missing gadget is created with no
        /// file, and one whose canvas width or height is NaN, infinite or zero is rebuilt around
        /// its existing drawn file; both use a canvas derived from the content size, so Content
        /// must be assigned first.
        /// </summary>
        private static void EnsureDrawnGadget(ICard card)
        {
            if (card.DrawnGadget == null)
            {
                card.DrawnGadget = new DrawnGadget(
                    DrawnGadget.CanvasSizeFromWindowSize(card.Content.Size),
                    null);
            }
            else if (card.DrawnGadget.CanvasSize.Width.IsNaNOrInfinityOrZero() ||
                     card.DrawnGadget.CanvasSize.Height.IsNaNOrInfinityOrZero())
            {
                card.DrawnGadget = new DrawnGadget(
                    DrawnGadget.CanvasSizeFromWindowSize(card.Content.Size),
                    card.DrawnGadget.DrawnFile);
            }
        }

        /// <summary>
        /// Each Get*Card builder follows the same order: construct from the GUID id, apply common
        /// properties, set Content, then EnsureDrawnGadget, which reads Content.Size.
        /// </summary>
        private static PictureCard GetPictureCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new PictureCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedPictureContent("content", isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// The common properties are applied before the content is read because the content takes
        /// card.DurationSeconds as its default out point.
        /// </summary>
        private static VideoCard GetVideoCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new VideoCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedVideoContent("content", card.DurationSeconds, isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Same ordering constraint as the video card, since audio content also takes the card's
        /// duration as its default out point.
        /// </summary>
        private static AudioCard GetAudioCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new AudioCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedAudioContent("content", card.DurationSeconds, isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Builds a PDF page card whose content carries the page index and page size read from the
        /// frame.
        /// </summary>
        private static PdfPageCard GetPdfPageCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new PdfPageCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedPdfPageContent("content", isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Builds a web page card; its content size feeds the canvas size computed in
        /// EnsureDrawnGadget.
        /// </summary>
        private static WebPageCard GetWebPageCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new WebPageCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedWebPageContent("content", isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Builds a map card; the content's is_empty flag and annotations are resolved inside
        /// SafeGetNamedMapContent.
        /// </summary>
        private static MapCard GetMapCard(Windows.Data.Json.JsonObject frameObject, bool isDownloaded)
        {
            var card = new MapCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedMapContent("content", isDownloaded);
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Title and drawn cards share the color background content and differ only in the card
        /// type constructed.
        /// </summary>
        private static TitleCard GetTitleCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new TitleCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedBackgroundContent("content");
            EnsureDrawnGadget(card);
            return card;
        }

        /// <summary>
        /// Like the title card, the background falls back to 640 by 360, which then sizes the drawn
        /// canvas when none is stored.
        /// </summary>
        private static DrawnCard GetDrawnCard(JsonObject frameObject, bool isDownloaded)
        {
            var card = new DrawnCard(frameObject.SafeGetNamedGuid("id"));
            ApplyCommonCardProperty(frameObject, card, isDownloaded);
            card.Content = frameObject.SafeGetNamedBackgroundContent("content");
            EnsureDrawnGadget(card);
            return card;
        }

        #endregion

        #region document/note object からカードを取り出すメソッド

        /// <summary>
        /// Builds the clip in three passes over "frames", "connections" and "group_states"; the
        /// later passes look cards up by GUID, so they only see cards added by the frames pass.
        /// Cancellation is checked before every array entry and surfaces as
        /// OperationCanceledException.
        /// </summary>
        private static CardClip SafeGetCardClip(JsonObject dataObject, bool isDownloaded, CancellationToken cancellationToken)
        {
            var metadataObject = dataObject.SafeGetNamedObject("metadata");
            if (metadataObject != null)
            {
                // created_by is only logged and has no effect on the result.
                var createdBy = metadataObject.SafeGetNamedString("created_by");
                Log.DebugFormat(Log.Current(), "created_by={0}", createdBy);
            }

            var icc = new CardClip();
            var framesArray = dataObject.SafeGetNamedArray("frames");
            if (framesArray != null)
            {
                foreach (var frame in framesArray)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var frameObject = frame.SafeGetObject();
                    if (frameObject == null)
                    {
                        continue;
                    }
                    var type = frameObject.SafeGetNamedString("type");
                    // Frames with an unknown or missing type, and entries that are not objects,
                    // are skipped without error.
                    switch (type)
                    {
                        case "picture":
                            icc.Add(GetPictureCard(frameObject, isDownloaded));
                            break;
                        case "pdf":
                            icc.Add(GetPdfPageCard(frameObject, isDownloaded));
                            break;
                        case "web":
                            icc.Add(GetWebPageCard(frameObject, isDownloaded));
                            break;
                        case "title":
                            icc.Add(GetTitleCard(frameObject, isDownloaded));
                            break;
                        case "drawn":
                            icc.Add(GetDrawnCard(frameObject, isDownloaded));
                            break;
                        case "video":
                            icc.Add(GetVideoCard(frameObject, isDownloaded));
                            break;
                        case "map":
                            icc.Add(GetMapCard(frameObject, isDownloaded));
                            break;
                        case "audio":
                            icc.Add(GetAudioCard(frameObject, isDownloaded));
                            break;
                    }
                }
            }

            var connectionsArray = dataObject.SafeGetNamedArray("connections");
            if (connectionsArray != null)
            {
                foreach (var connection in connectionsArray)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var connectionObject = connection.SafeGetObject();
                    if (connectionObject == null)
                    {
                        continue;
                    }
                    var fromId = connectionObject.SafeGetNamedGuid("from");
                    var toId = connectionObject.SafeGetNamedGuid("to");
                    var asDifferentGroup = connectionObject.SafeGetNamedBoolean("as_different_group");
                    // A connection whose from or to id is not in the clip is ignored, so
                    // connections pointing at skipped frames do not fail the load.
                    if (icc.ContainsKey(fromId) && icc.ContainsKey(toId))
                    {
                        var from = icc[fromId];
                        var to = icc[toId];
                        from.TryConnectTo(to, asDifferentGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroup, false);
                    }
                }
            }

            // Fold states are applied after all connections because they act on groups those
            // connections formed; an id that is not in the clip is ignored.
            var groupStatesArray = dataObject.SafeGetNamedArray("group_states");
            if (groupStatesArray != null)
            {
                foreach (var groupState in groupStatesArray)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var groupStateObject = groupState.SafeGetObject();
                    if (groupStateObject != null)
                    {
                        var topOfGroupId = groupStateObject.SafeGetNamedGuid("top_of_group");
                        var isFolded = groupStateObject.SafeGetNamedBoolean("is_folded");
                        if (icc.ContainsKey(topOfGroupId))
                        {
                            var card = icc[topOfGroupId];
                            if (isFolded)
                            {
                                card.FoldGroup();
                            }
                            else
                            {
                                card.UnfoldGroup();
                            }
                        }
                    }                
                }
            }
            return icc;
        }

        /// <summary>
        /// Loads a note file wrapped in an envelope with version, format and data. The version is
        /// read even when compatibility is not checked so it can be logged.
        /// </summary>
        public static async Task<CardClip> DeserializeNoteAsync(IInputStream stream, uint byteLength, bool isDownloaded, bool checkCompatibility, CancellationToken cancellationToken)
        {
            var json = await ReadToEndAsync( stream, byteLength, cancellationToken );
            var obj = JsonObject.Parse(json);
            var version = obj.SafeGetNamedString("version");
            if (checkCompatibility)
            {
                NoteFormat.EnsureCompatible(version);
            }

            var format = obj.SafeGetNamedString("format");
            // A missing format is null, which never equals "note", so it throws
            // NotSupportedException just like a wrong format; the comparison ignores case, so
            // "NOTE" is accepted.
            if (!string.Equals(format, "note", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException();
            }
            Log.DebugFormat(Log.Current(), "version={0},format={1}", version, format);

            var dataObject = obj.SafeGetNamedObject("data");
            // A note without a data object produces an empty clip instead of failing.
            return ( dataObject == null ) ?
                   new CardClip() :
                   SafeGetCardClip(dataObject, isDownloaded, cancellationToken);
        }

        /// <summary>
        /// Loads a document whose root object is itself the data object, so no version or format
        /// check is done; JsonObject.Parse throws on text that is not valid JSON.
        /// </summary>
        public static async Task<CardClip> DeserializeDocumentAsync(IInputStream stream, uint byteLength, bool isDownloaded, CancellationToken cancellationToken)
        {
            var json = await ReadToEndAsync( stream, byteLength, cancellationToken );
            var obj = JsonObject.Parse(json);
            return SafeGetCardClip(obj, isDownloaded, cancellationToken);
        }

        #endregion

    }
}
