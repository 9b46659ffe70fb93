/*
 * Reads a zip archive whose "data" entry holds UTF-8 JSON and turns it either into an ink data set
 * or into a normalised JSON string. The stream overload of DeserializeAsync opens the archive and
 * reads the entry through ReadToEndAsync. It then requires the top-level "format" to be "drawn"
 * and passes the inner "data" object to JsonToInkObjectDataSet, which builds strokes with
 * JsonToInkObject and collects the "garbage" GUIDs. PickDataStringAsync follows the same path but
 * patches the JSON instead of building objects, then re-serialises it. Parsing and conversion run
 * on the thread pool under the caller's cancellation token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNiaDX;
using Windows.Data.Json;
using Windows.Storage.Streams;

namespace QuataTix.Serializing
{
    public static class InkObjectDeserializer
    {
        /// <summary>
        /// Decodes the stream as UTF-8 using a single LoadAsync for byteLength bytes. readLen is
        /// the count actually loaded, so a stream that ends early yields a shorter string rather
        /// than failing.
        /// </summary>
        private static async Task<string> ReadToEndAsync(IInputStream stream, uint byteLength, CancellationToken cancellationToken)
        {
            using (var reader = new DataReader(stream))
            {
                try
                {
                    reader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                    // AsTask with the token lets the caller abandon a slow load; cancellation
                    // surfaces as an OperationCanceledException.
                    var readLen = await reader.LoadAsync(byteLength).AsTask(cancellationToken);
                    var str = reader.ReadString(readLen);
                    return str;
                }
                finally
                {
                    // Detaching before the reader is disposed keeps the underlying stream open,
                    // because that stream belongs to the caller's using block.
                    reader.DetachStream();
                }
            }
        }

        /// <summary>
        /// Converts one "contents" element into a stroke. It returns null when "data" is absent or
        /// the type is unrecognised, and the caller then skips the element.
        /// </summary>
        private static IInkObject JsonToInkObject(JsonObject inkObject)
        {
            // The identity comes from "id", then "uuid", else a fresh GUID. An element carrying
            // neither therefore gets a different identity on every load.
            var uuid = inkObject.ContainsKey("id") ? inkObject.SafeGetNamedGuid("id") : (inkObject.ContainsKey("uuid") ? inkObject.SafeGetNamedGuid("uuid") : Guid.NewGuid());
            var type = inkObject.SafeGetNamedString("type", null);
            var data = inkObject.SafeGetNamedObject("data", null);
            if (data != null)
            {
                // Type matching is case-sensitive. Eraser, pencil and highlighter become
                // constant-width strokes with a "width"; brush and pen become variable-width
                // strokes with no width read. A null type matches no case.
                switch (type)
                {
                    case "eraser":
                        {
                            // A missing width becomes 0.0, which is then narrowed to float.
                            var width = data.SafeGetNamedNumber("width", 0.0);
                            var base64 = data.SafeGetNamedString("$binary", null);
                            // "$binary" must be present and valid base64. Otherwise
                            // FromBase64String throws, and the exception escapes the whole
                            // data-set conversion, not just this element.
                            var bin = Convert.FromBase64String(base64);
                            // The eraser reads no colour from the JSON and is always built with
                            // Transparent.
                            var stroke = new ConstantWidthStroke(uuid, ConstantWidthStrokeMode.Eraser, Windows.UI.Colors.Transparent, (float)width);
                            // Load fills the stroke's geometry from the decoded bytes.
                            stroke.Load(bin);
                            return stroke;
                        }
                    case "pencil":
                        {
                            var width = data.SafeGetNamedNumber("width", 0.0);
                            var color = data.SafeGetNamedColor("color");
                            var base64 = data.SafeGetNamedString("$binary", null);
                            var bin = Convert.FromBase64String(base64);
                            var stroke = new ConstantWidthStroke(uuid, ConstantWidthStrokeMode.Pencil, color, (float)width);
                            stroke.Load(bin);
                            return stroke;
                        }
                    case "highlighter":
                        {
                            var width = data.SafeGetNamedNumber("width", 0.0);
                            var color = data.SafeGetNamedColor("color");
                            var base64 = data.SafeGetNamedString("$binary", null);
                            var bin = Convert.FromBase64String(base64);
                            var stroke = new ConstantWidthStroke(uuid, ConstantWidthStrokeMode.Highlighter, color, (float)width);
                            stroke.Load(bin);
                            return stroke;
                        }
                    case "brush":
                        {
                            var color = data.SafeGetNamedColor("color");
                            var base64 = data.SafeGetNamedString("$binary", null);
                            var bin = Convert.FromBase64String(base64);
                            var stroke = new VariableWidthStroke(uuid, VariableWidthStrokeMode.Brush, color);
                            stroke.Load(bin);
                            return stroke;
                        }
                    case "pen":
                        {
                            var color = data.SafeGetNamedColor("color");
                            var base64 = data.SafeGetNamedString("$binary", null);
                            var bin = Convert.FromBase64String(base64);
                            var stroke = new VariableWidthStroke(uuid, VariableWidthStrokeMode.Pen, color);
                            stroke.Load(bin);
                            return stroke;
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a data set from an unwrapped data object. "generation" and "base_generation"
        /// default to -1 when absent, and "ignore_base" defaults to false. Contents keep their
        /// array order in the map.
        /// </summary>
        private static IInkObjectDataSet JsonToInkObjectDataSet(JsonObject dataObject, CancellationToken cancellationToken)
        {
            var generation = dataObject.SafeGetNamedInt64("generation", -1);
            var baseGeneration = dataObject.SafeGetNamedInt64("base_generation", -1);
            var canvas = dataObject.SafeGetNamedSize("canvas");

            var map = new InkObjectMap();
            var dataContents = dataObject.SafeGetNamedArray("contents", null);
            if (dataContents != null)
            {
                var c = dataContents.Count;
                for (var i = 0; i < c; ++i)
                {
                    // Checking on each element lets a long array be abandoned midway; the
                    // resulting OperationCanceledException ends the task.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Array entries that are not JSON objects are skipped silently.
                    var dataInkObject = dataContents[i].SafeGetObject(null);
                    if (dataInkObject != null)
                    {
                        var inkObject = JsonToInkObject(dataInkObject);
                        if (inkObject != null)
                        {
                            map.Append(inkObject);
                        }
                    }
                }
            }

            var garbage = new List<Guid>();
            var dataGarbage = dataObject.SafeGetNamedArray("garbage", null);
            if (dataGarbage != null)
            {
                var c = dataGarbage.Count;
                for (var i = 0; i < c; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Every entry is added as read, including duplicates, with no filtering of the
                    // resulting GUIDs.
                    var uuid = dataGarbage[i].SafeGetGuid();

                    garbage.Add(uuid);
                }
            }

            var ignoreBase = dataObject.SafeGetNamedBoolean("ignore_base", false);

            return new InkObjectDataSet(canvas, map, garbage, ignoreBase, generation, baseGeneration);
        }

        /// <summary>
        /// Expects json to already be the inner data object, with no format or version wrapper.
        /// Null or empty input, malformed JSON and an object with no members all yield null instead
        /// of an exception; the last two also log a warning.
        /// </summary>
        public static Task<IInkObjectDataSet> TryJsonToInkObjectDataSetAsync(string json, CancellationToken cancellationToken)
        {
            return Task.Run<IInkObjectDataSet>(() =>
                {
                    if (string.IsNullOrEmpty(json))
                        return default(IInkObjectDataSet);

                    JsonObject drawnObject;
                    if (!JsonObject.TryParse(json, out drawnObject))
                    {
                        Log.Warn("Format error.");
                        return default(IInkObjectDataSet);
                    }
                    // For example, "{}" parses but has Count 0, so it is rejected here.
                    if (drawnObject.Count <= 0)
                    {
                        Log.Warn("Empty object.");
                        return default(IInkObjectDataSet);
                    }

                    var dataObject = drawnObject;
                    return JsonToInkObjectDataSet(dataObject, cancellationToken);
                },
                cancellationToken);
        }

        /// <summary>
        /// Unlike the Try variant, Parse throws on malformed JSON. The format check also throws
        /// NotSupportedException unless "format" equals "drawn" ignoring case, so "Drawn" passes
        /// but a missing format fails.
        /// </summary>
        private static Task<IInkObjectDataSet> DeserializeAsync(string str, CancellationToken cancellationToken)
        {
            return Task.Run<IInkObjectDataSet>(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var drawnObject = JsonObject.Parse(str);
                    var version = drawnObject.SafeGetNamedString("version", null);
                    var format = drawnObject.SafeGetNamedString("format", null);
                    if (!string.Equals(format, "drawn", StringComparison.OrdinalIgnoreCase))
                        throw new NotSupportedException();
                    // The version is only logged on this path and does not affect conversion.
                    Log.DebugFormat(Log.Current(), "version={0}, format={1}", version, format);

                    var dataObject = drawnObject.SafeGetNamedObject("data", null);
                    // A wrapper with no "data" object gives a null result rather than an empty
                    // data set.
                    if (dataObject == null)
                        return default(IInkObjectDataSet);

                    return JsonToInkObjectDataSet(dataObject, cancellationToken);
                },
                cancellationToken);
        }

        public static async Task<IInkObjectDataSet> DeserializeAsync(IInputStream stream, CancellationToken cancellationToken)
        {
            // leaveOpen is true, so disposing the archive leaves the caller's stream open.
            using (var izs = new System.IO.Compression.ZipArchive(stream.AsStreamForRead(), System.IO.Compression.ZipArchiveMode.Read, true))
            {
                var izsDataEntry = izs.GetEntry("data");
                using (var dataContentStream = izsDataEntry.Open())
                {
                    // The entry's Length is its uncompressed size, so the whole JSON text is
                    // requested in one load.
                    var str = await InkObjectDeserializer.ReadToEndAsync(dataContentStream.AsInputStream(), (uint)izsDataEntry.Length, cancellationToken);

                    var dataObject = await InkObjectDeserializer.DeserializeAsync(str, cancellationToken);
                    return dataObject;
                }
            }
        }

        /// <summary>
        /// Validates the wrapper like DeserializeAsync, then normalises its data object in place
        /// and returns it for re-serialisation.
        /// </summary>
        private static Task<JsonObject> PickDataObjectAsync(string str, CancellationToken cancellationToken)
        {
            return Task.Run<JsonObject>(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var drawnObject = JsonObject.Parse(str);
                    var version = drawnObject.SafeGetNamedString("version", null);
                    var format = drawnObject.SafeGetNamedString("format", null);
                    if (!string.Equals(format, "drawn", StringComparison.OrdinalIgnoreCase))
                        throw new NotSupportedException();
                    Log.DebugFormat(Log.Current(), "version={0}, format={1}", version, format);

                    var dataObject = drawnObject.SafeGetNamedObject("data", null);
                    dataObject.SetNamedValue("version", JsonExtension.SafeCreateStringValue("1.1.0.0"));
                    // An absent "contents" becomes an empty array, so consumers always find the
                    // key.
                    if (!dataObject.ContainsKey("contents"))
                        dataObject.SetNamedValue("contents", new JsonArray());

                    // 古いバージョンの場合、インク要素にIDを付与する。
                    if (new System.Version(version) < new System.Version(1, 1))
                    {
                        var dataContents = dataObject.SafeGetNamedArray("contents", null);
                        if (dataContents != null)
                        {
                            var c = dataContents.Count;
                            for (var i = 0; i < c; ++i)
                            {
                                var dataInkObject = dataContents[i].SafeGetObject(null);
                                if (dataInkObject != null)
                                {
                                    // Existing ids are kept. An element that has only "uuid" still
                                    // receives a new "id", which JsonToInkObject then prefers over
                                    // the "uuid".
                                    if (!dataInkObject.ContainsKey("id"))
                                        dataInkObject.SetNamedValue("id", JsonExtension.CreateGuidValue(Guid.NewGuid()));
                                }
                            }
                        }
                    }

                    // An absent "garbage" becomes an empty array, matching the "contents" default.
                    if (!dataObject.ContainsKey("garbage"))
                        dataObject.SetNamedValue("garbage", new JsonArray());

                    return dataObject;
                },
                cancellationToken);
        }

        /// <summary>
        /// Uses the same archive and "data" entry as DeserializeAsync, but returns the normalised
        /// JSON text instead of ink objects.
        /// </summary>
        public static async Task<string> PickDataStringAsync(IInputStream stream, CancellationToken cancellationToken)
        {
            using (var izs = new System.IO.Compression.ZipArchive(stream.AsStreamForRead(), System.IO.Compression.ZipArchiveMode.Read, true))
            {
                var izsDataEntry = izs.GetEntry("data");
                using (var dataContentStream = izsDataEntry.Open())
                {
                    var str = await InkObjectDeserializer.ReadToEndAsync(dataContentStream.AsInputStream(), (uint)izsDataEntry.Length, cancellationToken);

                    var dataObject = await InkObjectDeserializer.PickDataObjectAsync(str, cancellationToken);
                    // Stringify serialises the data object after the in-place patches, so the
                    // returned text includes the added keys and ids.
                    return dataObject.Stringify();
                }
            }
        }
    }
}
