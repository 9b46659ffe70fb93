/*
 * Assembles one screen-sharing command as a JSON object and serializes it to text. Fluent setters
 * write top-level keys into a single root object, each returning the builder, and a repeated call
 * replaces the earlier value. AddFullscreen or AddComparison sets the command type once and
 * returns an appender that writes into a nested object still held by the root. Stringify, called
 * last, therefore includes those appender edits. Pointer trajectories become per-pointer objects
 * whose point data the injected serializer encodes to a string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using Windows.Data.Json;
using Windows.Foundation;


namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    public sealed class ScreenSharingCommandBuilder
    {
        private readonly TrajectoryPointerSerializer _pointerSerializer;
        private readonly JsonObject _root;

        /// <summary>
        /// Static and independent of any builder: the end message carries only a type of "end" and
        /// none of the instance fields.
        /// </summary>
        public static string CreateEndNotificationCommand()
        {
            var root = new JsonObject();
            root.Add("type", JsonExtension.SafeCreateStringValue("end"));
            return root.Stringify();
        }


        /// <summary>
        /// The expiration key is written only for positive values. Zero or a negative value leaves
        /// it out entirely.
        /// </summary>
        public ScreenSharingCommandBuilder(TrajectoryPointerSerializer pointerSerializer, long expiration)
        {
            _pointerSerializer = pointerSerializer;
            _root = new JsonObject();
            if (expiration > 0)
            {
                _root.SetNamedValue("expiration", JsonValue.CreateNumberValue(expiration));
            }
        }

        public ScreenSharingCommandBuilder SetClientId(string clinentId)
        {
            _root.SetNamedValue("clientId", JsonExtension.SafeCreateStringValue(clinentId));
            return this;
        }

        public ScreenSharingCommandBuilder SetPublisher(long publisher)
        {
            _root.SetNamedValue("publisher", JsonValue.CreateNumberValue(publisher));
            return this;
        }

        /// <summary>
        /// The casts to IJsonValue give both branches of the conditional a common type. When not
        /// delegating, the author is ignored and presenter becomes JSON null, the same result as
        /// SetPresenterAsNull.
        /// </summary>
        public ScreenSharingCommandBuilder SetPresenter(bool isDelegating, long author)
        {
            _root.SetNamedValue("presenter", isDelegating ? (IJsonValue)JsonValue.CreateNumberValue(author) : (IJsonValue)JsonExtension.CreateNullValue());
            return this;
        }

        public ScreenSharingCommandBuilder SetPresenterAsNull()
        {
            _root.SetNamedValue("presenter", JsonExtension.CreateNullValue());
            return this;
        }

        public ScreenSharingCommandBuilder SetReady(bool isReady)
        {
            _root.SetNamedValue("ready", JsonValue.CreateBooleanValue(isReady));
            return this;
        }

        public ScreenSharingCommandBuilder SetAnonymous(bool anonymous)
        {
            _root.SetNamedValue("anonymous", JsonValue.CreateBooleanValue(anonymous));
            return this;
        }

        public ScreenSharingCommandBuilder SetScreenSize(Size screenSize)
        {
            _root.SetNamedValue("screenWidth", JsonValue.CreateNumberValue(screenSize.Width));
            _root.SetNamedValue("screenHeight", JsonValue.CreateNumberValue(screenSize.Height));
            return this;
        }

        /// <summary>
        /// Single-document form: it still writes an array, here with exactly one element, so
        /// readers always see the same shape.
        /// </summary>
        public ScreenSharingCommandBuilder SetDocumentDependency(long document)
        {
            var array = new JsonArray
            {
                JsonValue.CreateNumberValue(document)
            };
            _root.SetNamedValue("documentDependency", array);
            return this;
        }

        /// <summary>
        /// An empty sequence still writes an empty array, which replaces any earlier dependency
        /// list.
        /// </summary>
        public ScreenSharingCommandBuilder SetDocumentDependency(IEnumerable<long> documents)
        {
            var array = new JsonArray();
            foreach (var document in documents)
            {
                array.Add(JsonValue.CreateNumberValue(document));
            }
            _root.SetNamedValue("documentDependency", array);
            return this;
        }

        /// <summary>
        /// Each entry maps a pointer id to its ring buffer of points. Empty buffers are skipped.
        /// The first point alone supplies the mode, colour, duration and radii for the whole
        /// trajectory. Modes other than laser pointer, spotlight and stroke are dropped. For
        /// example, one empty buffer plus one spotlight buffer yields an array holding a single
        /// object with pivotRadius and rangeRadius.
        /// </summary>
        public ScreenSharingCommandBuilder SetPointer(IEnumerable<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>> buffer)
        {
            var array = new JsonArray();
            foreach (var entry in buffer)
            {
                if (entry.Value.Count <= 0)
                {
                    // An empty buffer has no first point to read mode or colour from.
                    continue;
                }
                var head = entry.Value[0];
                string type;
                switch (head.Mode)
                {
                    case TrajectoryMode.LaserPointer:
                        type = "laserPointer";
                        break;
                    case TrajectoryMode.Spotlight:
                        type = "spotlight";
                        break;
                    case TrajectoryMode.Stroke:
                        type = "stroke";
                        break;
                    default:
                        continue;
                }
                var value = _pointerSerializer.Serialize(entry.Value);
                var objecte = new JsonObject
                {
                    {"id", JsonExtension.SafeCreateStringValue(entry.Key.ToString(CultureInfo.InvariantCulture))},
                    {"points", JsonExtension.SafeCreateStringValue(value)},
                    {"type", JsonExtension.SafeCreateStringValue(type)},
                    {"color", JsonExtension.CreateColorValue(head.Color)},
                    {"duration", JsonValue.CreateNumberValue(head.Duration)},
                };
                // Laser pointer and stroke both store PivotRadius under "radius". Spotlight
                // instead sends both radii under their own names.
                if (head.Mode == TrajectoryMode.LaserPointer)
                {
                    objecte.Add("radius", JsonValue.CreateNumberValue(head.PivotRadius));
                }
                if (head.Mode == TrajectoryMode.Stroke)
                {
                    objecte.Add("radius", JsonValue.CreateNumberValue(head.PivotRadius));
                }
                if (head.Mode == TrajectoryMode.Spotlight)
                {
                    objecte.Add("pivotRadius", JsonValue.CreateNumberValue(head.PivotRadius));
                    objecte.Add("rangeRadius", JsonValue.CreateNumberValue(head.RangeRadius));
                }

                array.Add(objecte);
            }
            // When no entry survives, the pointer key is left out rather than sent as an empty
            // array. The parser then reports no pointer commands.
            if (array.Count > 0)
            {
                _root.SetNamedValue("pointer", array);
            }
            return this;
        }

        /// <summary>
        /// A command holds at most one type. Once fullscreen or comparison has been added, a second
        /// Add call of either kind throws InvalidOperationException. The returned appender writes
        /// into the nested object just added to the root.
        /// </summary>
        public FullscreenSharingCommandAppender AddFullscreen()
        {
            if (_root.ContainsKey("type"))
            {
                throw new InvalidOperationException();
            }
            _root.Add("type", JsonExtension.SafeCreateStringValue("fullscreen"));
            var root = new JsonObject();
            _root.Add("fullscreen", root);
            return new FullscreenSharingCommandAppender(root);
        }

        public ComparisonSharingCommandAppender AddComparison()
        {
            if (_root.ContainsKey("type"))
            {
                throw new InvalidOperationException();
            }
            _root.Add("type", JsonExtension.SafeCreateStringValue("comparison"));
            var root = new JsonObject();
            _root.Add("comparison", root);
            return new ComparisonSharingCommandAppender(root);
        }

        /// <summary>
        /// Serializes the root as it stands, including whatever the appenders have written into
        /// their nested objects so far.
        /// </summary>
        public string Stringify()
        {
            return _root.Stringify();
        }
    }
}
