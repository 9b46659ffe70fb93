/*
 * Turns a set of ink strokes into a JSON document and writes it as the single "data" entry of a
 * zip archive on the given output stream. SerializeAsync is the entry point: it builds and
 * stringifies the JSON on a thread-pool task, then compresses the text into the archive. Each
 * stroke becomes an object with "id", "type" and "data", where "data" holds the stroke's saved
 * bytes as base64 under "$binary", plus its color, its width, or both. Cancellation is checked
 * before building starts and again for each stroke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Windows.Data.Json;
using Windows.UI;
using Windows.UI.Core;
using Windows.Storage;
using Windows.Storage.Streams;

using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;

namespace QuataTix.Logic.Serializing
{
	public static class InkObjectSerializer
	{
		private static IJsonValue VariableWidthStrokeModeToJson(VariableWidthStrokeMode mode)
		{
			// Any mode other than Brush or Pen throws, and the exception ends the whole
			// serialization instead of skipping the stroke.
			switch (mode) {
				case VariableWidthStrokeMode.Brush:
					return JsonExtension.SafeCreateStringValue("brush");
				case VariableWidthStrokeMode.Pen:
					return JsonExtension.SafeCreateStringValue("pen");
				default:
					throw new ArgumentOutOfRangeException("mode");
			}
		}

		private static IJsonValue VariableWidthStrokeDataToJson(VariableWidthStroke stroke)
		{
            // The buffer is sized from ByteLength so that Save can fill it; the bytes then go into
            // the JSON as one base64 string.
            byte[] data = new byte[(int)stroke.ByteLength];

            stroke.Save(data);

            var dataStr = Convert.ToBase64String(data);

			return new JsonObject() {
				{ "color", stroke.Color.CreateColorValue() },
				{ "$binary", JsonExtension.SafeCreateStringValue(dataStr) }
			};
		}

		private static IJsonValue VariableWidthStrokeToJson(VariableWidthStroke stroke)
		{
			return new JsonObject() {
				{ "id", stroke.Id.CreateGuidValue() },
				{ "type", VariableWidthStrokeModeToJson(stroke.Mode) },
				{ "data", VariableWidthStrokeDataToJson(stroke) }
			};
		}

		private static IJsonValue ConstantWidthStrokeModeToJson(ConstantWidthStrokeMode mode)
		{
			// Any mode other than the three listed throws, which aborts serialization just as an
			// unknown variable-width mode does.
			switch (mode) {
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
            byte[] data = new byte[(int)stroke.ByteLength];

            stroke.Save(data);

            var dataStr = Convert.ToBase64String(data);

			// Eraser strokes carry only width and data, and their color is left out.
			if (stroke.Mode == ConstantWidthStrokeMode.Eraser) {
				return new JsonObject() {
					{ "width", JsonValue.CreateNumberValue(stroke.Width) },
					{ "$binary", JsonExtension.SafeCreateStringValue(dataStr) }
				};
			}

            return new JsonObject() {
				{ "width", JsonValue.CreateNumberValue(stroke.Width) },
				{ "color", stroke.Color.CreateColorValue() },
				{ "$binary", JsonExtension.SafeCreateStringValue(dataStr) }
			};
		}

		private static IJsonValue ConstantWidthStrokeToJson(ConstantWidthStroke stroke)
		{
			return new JsonObject() {
				{ "id", stroke.Id.CreateGuidValue() },
				{ "type", ConstantWidthStrokeModeToJson(stroke.Mode) },
				{ "data", ConstantWidthStrokeDataToJson(stroke) }
			};
		}

		public static IJsonValue InkObjectToJson(IInkObject inkObject)
		{
			// Returns null when the type is unknown or when the object is not the class its
			// ObjectType claims, for example a ConstantStroke that is not a ConstantWidthStroke.
			switch (inkObject.ObjectType) {
				case InkObjectType.ConstantStroke:
					var constantStroke = inkObject as ConstantWidthStroke;
					if (constantStroke == null) {
						break;
					}
					return ConstantWidthStrokeToJson(constantStroke);
				case InkObjectType.VariableStroke:
					var variableStroke = inkObject as VariableWidthStroke;
					if (variableStroke == null) {
						break;
					}
					return VariableWidthStrokeToJson(variableStroke);
				default:
					break;
			}
			return null;
		}

		private static IJsonValue ContentsToJson(IEnumerable<IInkObject> contents, CancellationToken cancellationToken)
		{
			var arr = new JsonArray();
			foreach (var x in contents) {
				// Cancelling between strokes throws OperationCanceledException, so a large canvas
				// stops partway through and no output is written.
				cancellationToken.ThrowIfCancellationRequested();

				var obj = InkObjectToJson(x);
				// Objects that produce null are dropped, so "contents" can hold fewer entries than
				// the data set.
				if (obj != null) {
					arr.Add(obj);
				}
			}
			return arr;
		}

        private static IJsonValue InkOjectDataSetToJson(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            return new JsonObject() {
				{ "canvas", dataSet.Size.CreateSizeValue() },
				{ "contents", ContentsToJson(dataSet.Contents, cancellationToken) }
			};
        }

        private static Task<string> ToJsonStringifyAsync(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            // Passing the token to Task.Run means that a request cancelled before the task starts
            // returns a cancelled task without running the body.
            return Task.Run<string>(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                var obj = new JsonObject();

                // The result has the shape {"version", "format", "data": {"canvas", "contents"}}.
                obj.Add("version", JsonExtension.SafeCreateStringValue("1.1.0.0"));
                obj.Add("format", JsonExtension.SafeCreateStringValue("drawn"));
                obj.Add("data", InkOjectDataSetToJson(dataSet, cancellationToken));

                return obj.Stringify();

            }, cancellationToken);
        }

		//公開
		public static async Task SerializeAsync(IInkObjectDataSet dataSet, IOutputStream stream, CancellationToken cancellationToken)
		{
			string jsonTxt = await ToJsonStringifyAsync(dataSet, cancellationToken);

            // In Create mode the zip's central directory is written when the archive is disposed,
            // so the output is complete only after this using block ends.
            using (var archive = new System.IO.Compression.ZipArchive(stream.AsStreamForWrite(), System.IO.Compression.ZipArchiveMode.Create)) {
                var entry = archive.CreateEntry("data");

                using (var entryStream = entry.Open()) {
                    using (var writer = new DataWriter(entryStream.AsOutputStream())) {
                        try {
                            writer.UnicodeEncoding = UnicodeEncoding.Utf8;
                            writer.WriteString(jsonTxt);
                            // StoreAsync moves the buffered UTF-8 bytes into the entry stream;
                            // without it the text would stay in the writer.
                            await writer.StoreAsync().AsTask(cancellationToken);
                        } finally {
                            // Detaching keeps the writer's disposal from closing entryStream,
                            // which is still flushed below and then closed by its own using.
                            writer.DetachStream();
                        }
                    }
                    await entryStream.FlushAsync(cancellationToken);
                }
            }
		}
	}
}
