/*
 * Converts DrawingSettings to and from a JSON object with mode, tool, width and color members. The
 * touch mode and drawing tool enums are written as fixed lowercase strings. Writing an enum value
 * with no string throws, while reading an unknown or missing string falls back to panning or
 * pencil. Reading a value that is not an object yields null instead of settings.
 */
using Windows.Data.Json;
using Windows.UI;
using DravoNia.Foundation;
using QuataTix.Models.Cards.Gadgets;
using DravoNia.UI.DX;
using System;

namespace QuataTix.Serializing {

	/// <summary>Provides extension methods to convert <see cref="DrawingSettings"/> to JSON format.</summary>
	public static class DrawingSettingsJsonExtension {

		/// <summary>
		/// These strings must match the cases in SafeGetNamedTouchMode, or saved settings will not
		/// read back as the same mode.
		/// </summary>
		private static IJsonValue CreateTouchModeValue(DrawingTouchMode mode) {
			switch (mode) {
			case DrawingTouchMode.Panning:
				return JsonExtension.SafeCreateStringValue("panning");
			case DrawingTouchMode.Pen:
				return JsonExtension.SafeCreateStringValue("pen");
			case DrawingTouchMode.Eraser:
				return JsonExtension.SafeCreateStringValue("eraser");
			default:
				throw new ArgumentOutOfRangeException("mode");
			}
		}

		/// <summary>
		/// A missing or non-string member gives null, which matches no case and falls to the
		/// default.
		/// </summary>
		private static DrawingTouchMode SafeGetNamedTouchMode(this JsonObject jsonObject, string name) {
			switch (JsonExtension.SafeGetNamedString(jsonObject, name, null)) {
			case "panning":
				return DrawingTouchMode.Panning;
			case "pen":
				return DrawingTouchMode.Pen;
			case "eraser":
				return DrawingTouchMode.Eraser;
			default:
				// Unknown text becomes Panning, so a bad value still loads instead of failing.
				return DrawingTouchMode.Panning;
			}
		}

		/// <summary>
		/// These strings must match SafeGetNamedDrawingTool; "pen" is also a touch mode string but
		/// lives under a separate member.
		/// </summary>
		private static IJsonValue CreateDrawingToolValue(DrawingTool tool) {
			switch (tool) {
			case DrawingTool.Pencil:
				return JsonExtension.SafeCreateStringValue("pencil");
			case DrawingTool.Highlighter:
				return JsonExtension.SafeCreateStringValue("highlighter");
			case DrawingTool.Pen:
				return JsonExtension.SafeCreateStringValue("pen");
			case DrawingTool.Brush:
				return JsonExtension.SafeCreateStringValue("brush");
			default:
				throw new ArgumentOutOfRangeException("tool");
			}
		}

		private static DrawingTool SafeGetNamedDrawingTool(this JsonObject jsonObject, string name) {
			switch (JsonExtension.SafeGetNamedString(jsonObject, name, null)) {
			case "pencil":
				return DrawingTool.Pencil;
			case "highlighter":
				return DrawingTool.Highlighter;
			case "pen":
				return DrawingTool.Pen;
			case "brush":
				return DrawingTool.Brush;
			default:
				// Unknown or missing tool text becomes Pencil.
				return DrawingTool.Pencil;
			}
		}

		/// <summary>Converts a <see cref="DrawingSettings"/> value into JSON format.</summary>
		/// <param name="settings">The <see cref="DrawingSettings"/> value.</param>
		/// <returns>A <see cref="IJsonValue"/> value.</returns>
		public static IJsonValue CreateDrawingSettingsValue(this DrawingSettings settings) {
			var jsonObject = new JsonObject();
			jsonObject.Add("mode", CreateTouchModeValue(settings.DrawingTouchMode));
			jsonObject.Add("tool", CreateDrawingToolValue(settings.SelectedTool));
			jsonObject.Add("width", JsonValue.CreateNumberValue(settings.SelectedWidth));
			jsonObject.Add("color", JsonExtension.CreateColorValue(settings.SelectedColor));
			return jsonObject;
		}

		/// <summary>Converts a <see cref="DrawingSettings"/> value from JSON format.</summary>
		/// <param name="value">The <see cref="IJsonValue"/> value.</param>
		/// <returns>A <see cref="DrawingSettings"/> value.</returns>
		public static DrawingSettings SafeGetDrawingSettings(this IJsonValue value) {
			var jsonObject = JsonExtension.SafeGetObject(value, null);
			// A value that is not a JSON object gives null settings, not defaults.
			if (jsonObject == null) return null;
			var mode = jsonObject.SafeGetNamedTouchMode("mode");
			var tool = jsonObject.SafeGetNamedDrawingTool("tool");
			// A missing width reads as 0.
			var width = JsonExtension.SafeGetNamedNumber(jsonObject, "width", 0);
			var color = JsonExtension.SafeGetNamedColor(jsonObject, "color");
			return new DrawingSettings(mode, tool, width, color);
		}
	}
}
