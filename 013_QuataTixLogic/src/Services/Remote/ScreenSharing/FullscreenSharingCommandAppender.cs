/*
 * Writes fullscreen-sharing fields into a JsonObject it is handed.
 * ScreenSharingCommandBuilder.AddFullscreen creates that object and nests it in its own root.
 * Because the same object is held by both, values set here appear when the builder is stringified.
 * Each setter returns the appender for chaining, and SetNamedValue makes a repeated call overwrite
 * the earlier value.
 */
using System;
using DravoNia.Foundation;
using Windows.Data.Json;
using Windows.Foundation;


namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    public sealed class FullscreenSharingCommandAppender
    {
        private readonly JsonObject _root;

        /// <summary>
        /// Keeps the given object itself, so every later write lands in the nested JSON of the
        /// owning command.
        /// </summary>
        public FullscreenSharingCommandAppender(JsonObject root)
        {
            _root = root;
        }

        public FullscreenSharingCommandAppender SetDocument(long document)
        {
            _root.SetNamedValue("document", JsonValue.CreateNumberValue(document));
            return this;
        }

        public FullscreenSharingCommandAppender SetAuthor(long author)
        {
            _root.SetNamedValue("authorId", JsonValue.CreateNumberValue(author));
            return this;
        }

        public FullscreenSharingCommandAppender SetPage(int page)
        {
            _root.SetNamedValue("page", JsonValue.CreateNumberValue(page));
            return this;
        }

        /// <summary>
        /// Scale and centre are always written as a pair, so a zoom update never carries one
        /// without the other.
        /// </summary>
        public FullscreenSharingCommandAppender SetZoom(double scale, Point center)
        {
            _root.SetNamedValue("scale", JsonValue.CreateNumberValue(scale));
            _root.SetNamedValue("center", JsonExtension.CreatePointValue(center));
            return this;
        }

        /// <summary>
        /// The three play keys go in together, tying the playing and ended flags to the token of
        /// the playback they describe.
        /// </summary>
        public FullscreenSharingCommandAppender SetPlayState(Guid playToken, bool isPlaying, bool isPlayEnded)
        {
            _root.SetNamedValue("isPlaying", JsonValue.CreateBooleanValue(isPlaying));
            _root.SetNamedValue("playToken", JsonExtension.CreateGuidValue(playToken));
            _root.SetNamedValue("isPlayEnded", JsonValue.CreateBooleanValue(isPlayEnded));
            return this;
        }
        /// <summary>
        /// Stored under the key "currentTime", while the value is a number of seconds.
        /// </summary>
        public FullscreenSharingCommandAppender SetCurrentSeconds(double seconds)
        {
            _root.SetNamedValue("currentTime", JsonValue.CreateNumberValue(seconds));
            return this;
        }
    }
}
