/*
 * Reads the fields of a received screen-sharing command out of a parsed JSON object.
 * TryCreateParser parses a string and wraps the root, after which each Parse method reads one key
 * through the Safe helpers. The nested fullscreen, comparison and pointer parts are handed to
 * their own parsers.
 */
namespace QuataTix.Services.Remote.ScreenSharing
{
    using System.Collections.Generic;
    using DravoNia.Foundation;
    using Windows.Data.Json;
    using System.Linq;

    public sealed class ScreenSharingCommandParser
    {
        private readonly JsonObject _root;

        /// <summary>
        /// Static form for callers holding only a JsonObject, reading the same key as the instance
        /// ParseType.
        /// </summary>
        public static string ParseType(JsonObject jsonObject)
        {
            return jsonObject.SafeGetNamedString("type");
        }

        public static bool TryCreateParser(string value, out ScreenSharingCommandParser parser)
        {
            JsonObject root;
            // Malformed text returns false with a null parser instead of throwing.
            if (!JsonObject.TryParse(value, out root))
            {
                parser = null;
                return false;
            }
            parser = new ScreenSharingCommandParser(root);
            return true;
        }

        public ScreenSharingCommandParser(JsonObject root)
        {
            _root = root;
        }

        public string ParseType()
        {
            return _root.SafeGetNamedString("type");
        }

        public string ParseId()
        {
            return _root.SafeGetNamedString("id");
        }

        public string ParseClientId()
        {
            return _root.SafeGetNamedString("clientId");
        }

        public long ParsePublisher()
        {
            return _root.SafeGetNamedInt64("publisher");
        }

        public long ParsePresenter()
        {
            return _root.SafeGetNamedInt64("presenter");
        }

        /// <summary>
        /// A missing ready value falls back to false, the default passed here; ParseAnonymous and
        /// the state read in ParseReadyCommand do the same.
        /// </summary>
        public bool ParseReady()
        {
            return _root.SafeGetNamedBoolean("ready", false);
        }

        /// <summary>
        /// Falls back to the caller's default, which is 0 unless one is given; ParseScreenHeight
        /// behaves alike.
        /// </summary>
        public double ParseScreenWidth(double defaultValue = 0)
        {
            return _root.SafeGetNamedNumber("screenWidth", defaultValue);
        }

        public double ParseScreenHeight(double defaultValue = 0)
        {
            return _root.SafeGetNamedNumber("screenHeight", defaultValue);
        }

        public bool ParseAnonymous()
        {
            return _root.SafeGetNamedBoolean("anonymous", false);
        }

        public IEnumerable<long> ParseDocumentDependency()
        {
            var dependency = _root.SafeGetNamedArray("documentDependency");
            // Returns null when the array is missing, otherwise a list built at once by ToList.
            return dependency != null ?
                dependency.Select((entry) => entry.SafeGetInt64()).ToList() :
                null;
        }

        public FullscreenSharingCommandParser ParseFullscreenCommand()
        {
            return new FullscreenSharingCommandParser(_root.SafeGetNamedObject("fullscreen"));
        }

        public ComparisonSharingCommandParser ParseComparisonCommand()
        {
            return new ComparisonSharingCommandParser(_root.SafeGetNamedObject("comparison"));
        }

        public IEnumerable<PointerSharingCommandParser> ParsePointerCommands()
        {
            var jsonPointer = _root.SafeGetNamedArray("pointer");
            // Unlike ParseDocumentDependency there is no ToList, so parsers are created lazily and
            // anew on each enumeration; a missing array gives null.
            return jsonPointer != null ?
                jsonPointer.Select((entry) => new PointerSharingCommandParser(entry.GetObject())) :
                null;
        }

        public ReadyCommand ParseReadyCommand()
        {
            // Reads top-level user and state keys, distinct from the ready key that ParseReady
            // reads.
            var user = _root.SafeGetNamedInt64("user");
            var state = _root.SafeGetNamedBoolean("state", false);
            return new ReadyCommand(user, state);
        }
    }
}
