/*
 * Assembles a screen-sharing command as one JSON object and turns it into a string. A builder is
 * created with a trajectory serializer and an optional expiration, and chained setters then write
 * fields onto a shared root object. SetPointer serializes each active pointer trajectory. At most
 * one of AddFullscreen or AddComparison picks the command type and hands back an appender for its
 * nested object. Stringify can be called at any point and reflects the fields set so far, while a
 * separate static method yields the bare end notification.
 */
namespace QuataTix.Services.Remote.ScreenSharing
{
    using System;
    using System.Collections.Generic;
    using Windows.Data.Json;
    using Windows.Foundation;
    using DravoNia.Foundation;
    using DravoNia.UI.Lite;
    using QuataTix.ViewModels.ScreenSharing.Trajectory;

    public sealed class ScreenSharingCommandBuilder
    {
        private readonly TrajectoryPointerSerializer _pointerSerializer;
        /// <summary>
        /// Shared by every setter; SetNamedValue replaces an existing key, so calling a setter
        /// twice keeps only the last value.
        /// </summary>
        private readonly JsonObject _root;

        /// <summary>
        /// Needs no builder state: the result holds only the type field, set to end.
        /// </summary>
        public static string CreateEndNotificationCommand()
        {
            var root = new JsonObject();
            root.Add("type", JsonExtension.SafeCreateStringValue("end"));
            return root.Stringify();
        }

        public ScreenSharingCommandBuilder(TrajectoryPointerSerializer pointerSerializer, long expiration)
        {
            _pointerSerializer = pointerSerializer;
            _root = new JsonObject();
            // The expiration key is written only for positive values; zero or negative leaves it
            // out.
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

        public ScreenSharingCommandBuilder SetDeviceId(string clientId)
        {
            // The stored value gets a WIN- prefix, so an id of abc is sent as WIN-abc.
            _root.SetNamedValue("device_id", JsonExtension.SafeCreateStringValue(string.Format("WIN-{0}", clientId)));
            return this;
        }

        public ScreenSharingCommandBuilder SetPublisher(long publisher)
        {
            _root.SetNamedValue("publisher", JsonValue.CreateNumberValue(publisher));
            return this;
        }

        public ScreenSharingCommandBuilder SetPresenter(bool isDelegating, long author)
        {
            // When not delegating, presenter is sent as an explicit JSON null, the same as
            // SetPresenterAsNull, rather than being left out.
            _root.SetNamedValue("presenter", isDelegating ? JsonValue.CreateNumberValue(author) : JsonExtension.CreateNullValue());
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

        public ScreenSharingCommandBuilder SetDocumentDependency(long document)
        {
            var documents = new JsonArray() { JsonValue.CreateNumberValue(document) };
            _root.SetNamedValue("documentDependency", documents);
            return this;
        }

        /// <summary>
        /// An empty sequence still writes an empty array, replacing any dependency set earlier by
        /// either overload.
        /// </summary>
        public ScreenSharingCommandBuilder SetDocumentDependency(IEnumerable<long> documents)
        {
            var dependency = new JsonArray();
            foreach (var document in documents)
            {
                dependency.Add(JsonValue.CreateNumberValue(document));
            }
            _root.SetNamedValue("documentDependency", dependency);
            return this;
        }

        public ScreenSharingCommandBuilder SetPointer(IEnumerable<KeyValuePair<uint, RingBuffer<TrajectoryPoint>>> buffer)
        {
            var pointers = new JsonArray();
            foreach (var entry in buffer)
            {
                // Empty buffers are skipped, and the first point alone decides mode, colour,
                // duration and radii for the whole trajectory; an unlisted mode hits continue,
                // which moves the foreach on to the next entry.
                if (entry.Value.Count > 0)
                {
                    var p = entry.Value[0];
                    string type;
                    switch (p.Mode)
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
                    var jsonTrajectory = _pointerSerializer.Serialize(entry.Value);
                    // points holds the serializer's output as a JSON string value, so a reader
                    // gets text that must be parsed a second time.
                    var pointer = new JsonObject { 
                        { "id", JsonExtension.SafeCreateStringValue(entry.Key.ToString(System.Globalization.CultureInfo.InvariantCulture)) },
                        { "points", JsonExtension.SafeCreateStringValue(jsonTrajectory) }, // JSON文字列に対してStringify()しない。
                        { "type", JsonExtension.SafeCreateStringValue(type) },
                        { "color", JsonExtension.CreateColorValue(p.Color) },
                        { "duration", JsonValue.CreateNumberValue(p.Duration) },
                    };
                    // Laser pointer and stroke both send PivotRadius as radius, while spotlight
                    // sends pivotRadius and rangeRadius.
                    if (p.Mode == TrajectoryMode.LaserPointer)
                    {
                        pointer.Add("radius", JsonValue.CreateNumberValue(p.PivotRadius));
                    }
                    if (p.Mode == TrajectoryMode.Stroke)
                    {
                        pointer.Add("radius", JsonValue.CreateNumberValue(p.PivotRadius));
                    }
                    if (p.Mode == TrajectoryMode.Spotlight)
                    {
                        pointer.Add("pivotRadius", JsonValue.CreateNumberValue(p.PivotRadius));
                        pointer.Add("rangeRadius", JsonValue.CreateNumberValue(p.RangeRadius));
                    }
                    pointers.Add(pointer);
                }
            }
            // With no usable entries the pointer key is not touched, so it stays absent or keeps
            // an earlier call's array.
            if (pointers.Count > 0)
            {
                _root.SetNamedValue("pointer", pointers);
            }
            return this;
        }

        public FullscreenSharingCommandAppender AddFullscreen()
        {
            // Checking for type makes AddFullscreen and AddComparison exclusive: a second call to
            // either one throws InvalidOperationException.
            if (_root.ContainsKey("type"))
            {
                throw new InvalidOperationException();
            }
            _root.Add("type", JsonExtension.SafeCreateStringValue("fullscreen"));
            var jsonFullscreen = new JsonObject();
            _root.Add("fullscreen", jsonFullscreen);
            // The appender receives the nested object that was just added under fullscreen.
            return new FullscreenSharingCommandAppender(jsonFullscreen);
        }

        public ComparisonSharingCommandAppender AddComparison()
        {
            if (_root.ContainsKey("type"))
            {
                throw new InvalidOperationException();
            }
            _root.Add("type", JsonExtension.SafeCreateStringValue("comparison"));
            var jsonComparison = new JsonObject();
            _root.Add("comparison", jsonComparison);
            return new ComparisonSharingCommandAppender(jsonComparison);
        }

        public string Stringify()
        {
            return _root.Stringify();
        }
    }
}
