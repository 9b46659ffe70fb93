/*
 * Converts drawing settings to and from a JSON object with four keys: touch mode and drawing tool
 * as lowercase string names, width as a number, and color through a color helper. Writing uses the
 * two Create…Value switches, which throw on any enum member they don't list. Reading uses the
 * matching SafeGetNamed… switches, which fall back to Panning and Pencil for missing or unknown
 * names. SafeGetDrawingSettings returns null only when the input isn't a JSON object; missing
 * fields inside an object become defaults instead.
 */
using QuataTix.Logic.Models.Cards.Gadgets;
using DravoNia.Foundation;
using System;
using Windows.Data.Json;
using Windows.UI;
using dx = DravoNia.UI.DX;

namespace QuataTix.Logic.Serializing
{
    public static class DrawingSettingsJsonExtension
    {
        /// <summary>
        /// Each string here must stay in step with the cases in SafeGetNamedTouchMode, or a saved
        /// mode reads back as Panning.
        /// </summary>
        static IJsonValue CreateTouchModeValue(DrawingTouchMode mode)
        {
            switch (mode)
            {
                case DrawingTouchMode.Panning:
                    return JsonExtension.SafeCreateStringValue("panning");
                case DrawingTouchMode.Pen:
                    return JsonExtension.SafeCreateStringValue("pen");
                case DrawingTouchMode.Eraser:
                    return JsonExtension.SafeCreateStringValue("eraser");
                default:
                    // An enum value with no stored name fails the whole write instead of producing
                    // a string the reader would not recognize.
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        static DrawingTouchMode SafeGetNamedTouchMode(this JsonObject jsonObject, string name)
        {
            // A missing key passes null into the switch, which matches no case and lands in the
            // default.
            switch (jsonObject.SafeGetNamedString(name, null))
            {
                case "panning":
                    return DrawingTouchMode.Panning;
                case "pen":
                    return DrawingTouchMode.Pen;
                case "eraser":
                    return DrawingTouchMode.Eraser;
                default:
                    return DrawingTouchMode.Panning;
            }
        }

        static IJsonValue CreateDrawingToolValue(dx.DrawingTool tool)
        {
            switch (tool)
            {
                case dx.DrawingTool.Pencil:
                    return JsonExtension.SafeCreateStringValue("pencil");
                case dx.DrawingTool.Highlighter:
                    return JsonExtension.SafeCreateStringValue("highlighter");
                case dx.DrawingTool.Pen:
                    return JsonExtension.SafeCreateStringValue("pen");
                case dx.DrawingTool.Brush:
                    return JsonExtension.SafeCreateStringValue("brush");
                default:
                    throw new ArgumentOutOfRangeException("tool");
            }
        }

        /// <summary>
        /// Same pairing rule as the touch mode: these names must match those written by
        /// CreateDrawingToolValue.
        /// </summary>
        static dx.DrawingTool SafeGetNamedDrawingTool(this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name, null))
            {
                case "pencil":
                    return dx.DrawingTool.Pencil;
                case "highlighter":
                    return dx.DrawingTool.Highlighter;
                case "pen":
                    return dx.DrawingTool.Pen;
                case "brush":
                    return dx.DrawingTool.Brush;
                default:
                    // Pencil is the read fallback for an absent or unrecognized name, e.g. a
                    // stored "marker" reads back as Pencil.
                    return dx.DrawingTool.Pencil;
            }
        }

        public static IJsonValue CreateDrawingSettingsValue(DrawingSettings settings)
        {
            var jsonObject = new JsonObject();
            jsonObject.Add("mode", CreateTouchModeValue(settings.DrawingTouchMode));
            jsonObject.Add("tool", CreateDrawingToolValue(settings.SelectedTool));
            jsonObject.Add("width", JsonValue.CreateNumberValue(settings.SelectedWidth));
            jsonObject.Add("color", settings.SelectedColor.CreateColorValue());
            return jsonObject;
        }

        public static DrawingSettings SafeGetDrawingSettings(this IJsonValue value)
        {
            var jsonObject = value.SafeGetObject(null);
            if (jsonObject == null) { return null; }
            var mode = jsonObject.SafeGetNamedTouchMode("mode");
            var tool = jsonObject.SafeGetNamedDrawingTool("tool");
            // A missing width reads as 0, so an object without "width" yields a zero stroke width
            // rather than some preset width.
            var width = jsonObject.SafeGetNamedNumber("width", 0d);
            var color = jsonObject.SafeGetNamedColor("color");

            return new DrawingSettings(
                drawingTouchMode: mode,
                tool: tool,
                strokeWidth: width,
                color: color);
        }
    }
}
