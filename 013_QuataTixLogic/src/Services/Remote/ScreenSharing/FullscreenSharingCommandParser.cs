/*
 * Reads the fields of a fullscreen sharing update from a JsonObject without modifying it. Each
 * reader forwards a fallback to a SafeGetNamed helper: zero for document, author and page, 1.0 for
 * scale, false for the flags, and the caller's value for the center and the play token. Callers
 * choose between a center with a fallback and one that throws when missing.
 */
using System;
using DravoNia.Foundation;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.Foundation;

namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>全画面共有更新のJsonを読解、参照しやすくするために整形するパーサです。</summary>
    public sealed class FullscreenSharingCommandParser
    {
        private readonly JsonObject _root;
        public FullscreenSharingCommandParser(JsonObject root)
        {
            _root = root;
        }

        public long ParseDocument(long defaultValue = 0L)
        {
            return _root.SafeGetNamedInt64("document", defaultValue);
        }

        public long ParseAuthor(long defaultValue = 0L)
        {
            return _root.SafeGetNamedInt64("authorId", defaultValue);
        }

        public int ParsePage(int defaultValue = 0)
        {
            return _root.SafeGetNamedInt32("page", defaultValue);
        }

        /// <summary>
        /// A fallback of 1.0 means the content is treated as unscaled when the key is absent.
        /// </summary>
        public double ParseScale(double defaultValue = 1.0)
        {
            return _root.SafeGetNamedNumber("scale", defaultValue);
        }

        /// <summary>
        /// Use this overload when a missing center is acceptable; the parameterless overload below
        /// is for cases where the center must be present.
        /// </summary>
        public Point ParseCenter(Point defaultValue)
        {
            return _root.SafeGetNamedPoint("center", defaultValue);
        }

        /// <summary>全画面共有更新のJsonからセンター座標を取り出します。値が無い場合は例外を投げます。</summary>
        /// <returns>センター座標</returns>
        /// <exception cref="System.InvalidOperationException">Json内部に、有効なセンター座標が含まれていません。</exception>
        public Point ParseCenter()
        {
            return _root.SafeGetNamedPoint("center");
        }

        public bool ParseIsPlaying(bool defaultValue = false)
        {
            return _root.SafeGetNamedBoolean("isPlaying", defaultValue);
        }

        /// <summary>
        /// There is no built-in fallback here, so the caller decides which Guid stands for "no
        /// token".
        /// </summary>
        public Guid ParsePlayToken(Guid defaultValue)
        {
            return _root.SafeGetNamedGuid("playToken", defaultValue);
        }

        public bool ParseIsPlayEnded(bool defaultValue = false)
        {
            return _root.SafeGetNamedBoolean("isPlayEnded", defaultValue);
        }

        /// <summary>
        /// The JSON key is "currentTime", although the method name speaks of seconds.
        /// </summary>
        public double ParseCurrentSeconds(double defaultValue = 0.0)
        {
            return _root.SafeGetNamedNumber("currentTime", defaultValue);
        }
    }
}
