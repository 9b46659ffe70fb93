/*
 * Turns a set of ink strokes into a versioned JSON document and writes it, UTF-8 encoded, as the
 * single entry named "data" in a new zip archive on the given output stream. SerializeAsync first
 * builds the whole JSON string on a thread-pool task through ToJsonStringifyAsync. That string
 * wraps the canvas size and the list of stroke objects under a "version"/"format" header. Each
 * stroke becomes an object with its id, a string type tag and a data object holding the stroke's
 * own binary form as base64 plus its width and/or color. Objects that are not one of the two
 * stroke kinds are dropped from the list, and the cancellation token is checked before the build
 * and before every stroke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Microsoft.Graphics.Canvas.Geometry;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Cards.Contents;

namespace QuataTix.Serializing
{
    public static class InkObjectSerializer
    {

        #region ToJson

        /// <summary>
        /// Maps the variable-width mode to its tag; any value other than Brush or Pen throws, which
        /// aborts the whole serialization rather than skipping the stroke.
        /// </summary>
        private static IJsonValue VariableWidthStrokeModeToJson(VariableWidthStrokeMode mode)
        {
            switch (mode)
            {
                case VariableWidthStrokeMode.Brush:
                    return JsonExtension.SafeCreateStringValue("brush");

                case VariableWidthStrokeMode.Pen:
                    return JsonExtension.SafeCreateStringValue("pen");

                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        /// <summary>
        /// The buffer is sized from ByteLength before Save fills it, so the two must agree; the
        /// base64 text goes under "$binary" next to the color.
        /// </summary>
        private static IJsonValue VariableWidthStrokeDataToJson(VariableWidthStroke stroke)
        {
            var bytes = new byte[stroke.ByteLength];
            stroke.Save(bytes);
            var base64 = Convert.ToBase64String(bytes);

            return new JsonObject
            {
                { "color", JsonExtension.CreateColorValue(stroke.Color) },
                { "$binary", JsonExtension.SafeCreateStringValue(base64) },
            };
        }

        /// <summary>
        /// Variable-width strokes carry only a color in their data object, no width.
        /// </summary>
        private static IJsonValue VariableWidthStrokeToJson(VariableWidthStroke stroke)
        {
            return new JsonObject
            {
                { "id", JsonExtension.CreateGuidValue(stroke.Id) },
                { "type", VariableWidthStrokeModeToJson(stroke.Mode) },
                { "data", VariableWidthStrokeDataToJson(stroke) },
            };
        }

        /// <summary>
        /// Tag names for the three constant-width modes; an unknown mode throws
        /// ArgumentOutOfRangeException, as in the variable-width mapper.
        /// </summary>
        private static IJsonValue ConstantWidthStrokeModeToJson(ConstantWidthStrokeMode mode)
        {
            switch (mode)
            {
                case ConstantWidthStrokeMode.Eraser:
                    return JsonExtension.SafeCreateStringValue("eraser");

                case ConstantWidthStrokeMode.Pencil:
                    return JsonExtension.SafeCreateStringValue("pencil");

                case ConstantWidthStrokeMode.Highlighter:
                    return JsonExtension.SafeCreateStringValue("highlighter");

                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        private static IJsonValue ConstantWidthStrokeDataToJson(ConstantWidthStroke stroke)
        {
            var bytes = new byte[stroke.ByteLength];
            stroke.Save(bytes);
            var base64 = Convert.ToBase64String(bytes);

            // Eraser strokes leave out the color key and store only width and the binary payload;
            // pencil and highlighter strokes also store color.
            if (stroke.Mode == ConstantWidthStrokeMode.Eraser)
            {
                return new JsonObject
                {
                    { "width", JsonValue.CreateNumberValue(stroke.Width) },
                    { "$binary", JsonExtension.SafeCreateStringValue(base64) },
                };
            }

            return new JsonObject
            {
                { "width", JsonValue.CreateNumberValue(stroke.Width) },
                { "color", JsonExtension.CreateColorValue(stroke.Color) },
                { "$binary", JsonExtension.SafeCreateStringValue(base64) },
            };
        }

        private static IJsonValue ConstantWidthStrokeToJson(ConstantWidthStroke stroke)
        {
            return new JsonObject
            {
                { "id", JsonExtension.CreateGuidValue(stroke.Id) },
                { "type", ConstantWidthStrokeModeToJson(stroke.Mode) },
                { "data", ConstantWidthStrokeDataToJson(stroke) },
            };
        }

        /// <summary>
        /// Dispatches on ObjectType and then casts; if the declared type and the runtime class
        /// disagree, or the type is neither stroke kind, it returns null instead of throwing.
        /// </summary>
        public static IJsonValue InkObjectToJson(IInkObject inkObject)
        {
            switch (inkObject.ObjectType)
            {
                case InkObjectType.ConstantWidthStrokeObject:
                {
                    var stroke = inkObject as ConstantWidthStroke;
                    if (stroke != null)
                    {
                        return ConstantWidthStrokeToJson(stroke);
                    }

                    break;
                }

                case InkObjectType.VariableWidthStrokeObject:
                {
                    var stroke = inkObject as VariableWidthStroke;
                    if (stroke != null)
                    {
                        return VariableWidthStrokeToJson(stroke);
                    }

                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Null results from InkObjectToJson are skipped, so the array can be shorter than the
        /// input; an empty input gives an empty array.
        /// </summary>
        private static IJsonValue ContentsToJson(IEnumerable<IInkObject> contents, CancellationToken cancellationToken)
        {
            var array = new JsonArray();

            foreach (var item in contents)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var json = InkObjectToJson(item);
                if (json != null)
                {
                    array.Add(json);
                }
            }

            return array;
        }

        private static IJsonValue InkOjectDataSetToJson(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            return new JsonObject
            {
                { "canvas", JsonExtension.CreateSizeValue(dataSet.Size) },
                { "contents", ContentsToJson(dataSet.Contents, cancellationToken) },
            };
        }

        /// <summary>
        /// Passing the token to Task.Run as well means that a token already cancelled before the
        /// task starts yields a cancelled task without running the body.
        /// </summary>
        private static Task<string> ToJsonStringifyAsync(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                var json = new JsonObject()
                {
                    { "version", JsonExtension.SafeCreateStringValue("1.1.0.0") },
                    { "format", JsonExtension.SafeCreateStringValue("drawn") },
                    { "data", InkOjectDataSetToJson(dataSet, cancellationToken) },
                };

                return json.Stringify();
            }, cancellationToken);
        }

        #endregion

        #region SerializeAsync

        /// <summary>
        /// The JSON text is fully built before the archive is opened, so cancellation or an unknown
        /// stroke mode fails before anything is written to the stream.
        /// </summary>
        public static async Task SerializeAsync(IInkObjectDataSet dataSet, IOutputStream stream, CancellationToken cancellationToken)
        {
            var text = await ToJsonStringifyAsync(dataSet, cancellationToken);
            using (var zip = new ZipArchive(stream.AsStreamForWrite(), ZipArchiveMode.Create))
            {
                using (var jsonStream = zip.CreateEntry("data").Open())
                {
                    using (var writer = new DataWriter(jsonStream.AsOutputStream()))
                    {
                        // DetachStream in finally stops the DataWriter's disposal from closing
                        // jsonStream, which still has to be flushed and is closed by its own
                        // using.
                        try
                        {
                            // The encoding must be set before WriteString so the text is encoded
                            // as UTF-8 bytes.
                            writer.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                            writer.WriteString(text);
                            // StoreAsync commits the buffered bytes to the entry stream; without
                            // it the text written by WriteString stays in the writer.
                            await writer.StoreAsync().AsTask(cancellationToken);
                        }
                        finally
                        {
                            writer.DetachStream();
                        }
                    }
                    // The entry is flushed before disposal; disposing the ZipArchive afterwards
                    // finishes the archive on the output stream.
                    await jsonStream.FlushAsync(cancellationToken);
                }
            }
        }

        #endregion

    }
}
