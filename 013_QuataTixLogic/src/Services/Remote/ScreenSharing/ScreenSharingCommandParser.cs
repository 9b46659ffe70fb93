/*
 * Reads screen-sharing commands, the counterpart of ScreenSharingCommandBuilder's keys.
 * TryCreateParser turns raw text into a parser, and each Parse method then reads one key of the
 * wrapped object through the Safe extension helpers. Nested fullscreen, comparison and pointer
 * sections are handed to their own parser types. The static ParseType lets a caller read the type
 * from a raw JsonObject without building a parser.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using Windows.Data.Json;


namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    public sealed class ScreenSharingCommandParser
    {
        private readonly JsonObject _root;

        public static string ParseType(JsonObject jsonObject)
        {
            var predicate = jsonObject.SafeGetNamedString("type");
            return predicate;
        }

        /// <summary>
        /// Malformed text gives false and a null parser instead of an exception. Successful text
        /// wraps the parsed object as is.
        /// </summary>
        public static bool TryCreateParser(string value, out ScreenSharingCommandParser parser)
        {
            JsonObject jsonObject;
            if (!JsonObject.TryParse(value, out jsonObject))
            {
                parser = null;
                return false;
            }
            parser = new ScreenSharingCommandParser(jsonObject);
            return true;
        }

        public ScreenSharingCommandParser(JsonObject root)
        {
            _root = root;
        }


        public string ParseType()
        {
            var predicate = _root.SafeGetNamedString("type");
            return predicate;
        }

        public string ParseId()
        {
            var value = _root.SafeGetNamedString("id");
            return value;
        }

        public string ParseClientId()
        {
            var value = _root.SafeGetNamedString("clientId");
            return value;
        }

        public long ParsePublisher()
        {
            var identifier = _root.SafeGetNamedInt64("publisher");
            return identifier;
        }

        public long ParsePresenter()
        {
            var identifier = _root.SafeGetNamedInt64("presenter");
            return identifier;
        }

        public bool ParseReady()
        {
            var isReady = _root.SafeGetNamedBoolean("ready");
            return isReady;
        }

        public double ParseScreenWidth(double defaultValue = 0)
        {
            var value = _root.SafeGetNamedNumber("screenWidth", defaultValue);
            return value;
        }

        public double ParseScreenHeight(double defaultValue = 0)
        {
            var value = _root.SafeGetNamedNumber("screenHeight", defaultValue);
            return value;
        }

        public bool ParseAnonymous()
        {
            var anonymous = _root.SafeGetNamedBoolean("anonymous");
            return anonymous;
        }

        /// <summary>
        /// Null when the key is missing, which is distinct from an empty list. A present array is
        /// copied into a List, so the result does not stay tied to the JSON.
        /// </summary>
        public IEnumerable<long> ParseDocumentDependency()
        {
            var array = _root.SafeGetNamedArray("documentDependency");
            if (array != null)
            {
                return array.Select(entry => entry.SafeGetInt64()).ToList();
            }
            return null;
        }

        /// <summary>
        /// A parser is built even when the key is absent, from whatever SafeGetNamedObject returns.
        /// </summary>
        public FullscreenSharingCommandParser ParseFullscreenCommand()
        {
            var objecte = _root.SafeGetNamedObject("fullscreen");
            return new FullscreenSharingCommandParser(objecte);
        }

        public ComparisonSharingCommandParser ParseComparisonCommand()
        {
            var objecte = _root.SafeGetNamedObject("comparison");
            return new ComparisonSharingCommandParser(objecte);
        }

        /// <summary>
        /// Null when the command has no pointer key, which is the case the builder produces when no
        /// trajectory was sent. The Select is lazy, so each enumeration creates fresh parsers. Each
        /// array element must be a JSON object for GetObject.
        /// </summary>
        public IEnumerable<PointerSharingCommandParser> ParsePointerCommands()
        {
            var command = _root.SafeGetNamedArray("pointer");
            return command?.Select(entry => new PointerSharingCommandParser(entry.GetObject()));
        }

        /// <summary>
        /// Reads the "user" and "state" keys, not the "ready" key that ParseReady reads.
        /// </summary>
        public ReadyCommand ParseReadyCommand()
        {
            var userId = _root.SafeGetNamedInt64("user");
            var readyState = _root.SafeGetNamedBoolean("state");
            return new ReadyCommand(userId, readyState);
        }
    }
}
