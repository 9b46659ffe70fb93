/*
 * Writes and reads the JSON for a fullscreen screen-sharing command: the shown document, its
 * author and page, the zoom, and a play state with playback position.
 * FullscreenSharingCommandAppender sets keys on a caller-supplied JsonObject and returns itself so
 * calls chain; FullscreenSharingCommandParser reads the same keys, passing defaults to the
 * SafeGetNamed helpers. Both sides must agree on key names, e.g. seconds are written and read
 * under currentTime.
 */
using System;
using DravoNia.Foundation;
using Windows.Data.Json;
using Windows.Foundation;

namespace QuataTix.Services.Remote.ScreenSharing
{
	public sealed class FullscreenSharingCommandAppender
	{
		private readonly JsonObject _root;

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
			_root.SetNamedValue("authorId",	JsonValue.CreateNumberValue(author));
			return this;
		}
		
		public FullscreenSharingCommandAppender SetPage(int page)
		{
			_root.SetNamedValue("page",	JsonValue.CreateNumberValue(page));
			return this;
		}
		
		/// <summary>
		/// Scale and center are written together; the center goes through CreatePointValue and is
		/// read back by ParseCenter through SafeGetNamedPoint.
		/// </summary>
		public FullscreenSharingCommandAppender SetZoom(double scale, Point center)
		{
			_root.SetNamedValue("scale", JsonValue.CreateNumberValue(scale));
			_root.SetNamedValue("center", center.CreatePointValue());
			return this;
		}

		/// <summary>
		/// The token is written through CreateGuidValue next to the two flags, and ParsePlayToken
		/// reads it with SafeGetNamedGuid.
		/// </summary>
		public FullscreenSharingCommandAppender SetPlayState(Guid playToken, bool isPlaying, bool isPlayEnded)
		{
			_root.SetNamedValue("isPlaying", JsonValue.CreateBooleanValue(isPlaying));
			_root.SetNamedValue("playToken", playToken.CreateGuidValue());
			_root.SetNamedValue("isPlayEnded", JsonValue.CreateBooleanValue(isPlayEnded));
			return this;
		}

		public FullscreenSharingCommandAppender SetCurrentSeconds(double seconds)
		{
			_root.SetNamedValue("currentTime", JsonValue.CreateNumberValue(seconds));
			return this;
		}
	}

	public sealed class FullscreenSharingCommandParser
	{
		private readonly JsonObject _root;

		public FullscreenSharingCommandParser(JsonObject root)
		{
			_root = root;
		}

		public long ParseDocument(long defaultValue = 0)
		{
			return _root.SafeGetNamedInt64("document", defaultValue);
		}

		public long ParseAuthor(long defaultValue = 0)
		{
			return _root.SafeGetNamedInt64("authorId", defaultValue);
		}
		
		public int ParsePage(int defaultValue = 0)
		{
			return _root.SafeGetNamedInt32("page", defaultValue);
		}

		/// <summary>
		/// Scale defaults to 1, while the other numeric readers here default to 0.
		/// </summary>
		public double ParseScale(double defaultValue = 1)
		{
			return _root.SafeGetNamedNumber("scale", defaultValue);
		}
		
		public Point ParseCenter(Point  defaultValue)
		{
			return _root.SafeGetNamedPoint("center", defaultValue);
		}
		
		/// <summary>
		/// This overload passes no default, unlike every other reader in this parser.
		/// </summary>
		public Point ParseCenter()
		{
			return _root.SafeGetNamedPoint("center");
		}

		public bool ParseIsPlaying(bool defaultValue = false)
		{
			return _root.SafeGetNamedBoolean("isPlaying", defaultValue);
		}

		/// <summary>
		/// There is no built-in default here, so the caller must supply the fallback token.
		/// </summary>
		public Guid ParsePlayToken(Guid defaultValue)
		{
			return _root.SafeGetNamedGuid("playToken", defaultValue);
		}
		
		public bool ParseIsPlayEnded(bool defaultValue = false)
		{
			return _root.SafeGetNamedBoolean("isPlayEnded", defaultValue);
		}

		public double ParseCurrentSeconds(double defaultValue = 0)
		{
			return _root.SafeGetNamedNumber("currentTime", defaultValue);
		}
	}
}
