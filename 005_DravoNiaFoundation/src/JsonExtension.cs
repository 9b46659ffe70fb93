/*
 * Extension methods over Windows.Data.Json that read values and named members with type checks, so
 * a missing key or a mismatched value type yields a default instead of the exception the raw
 * getters raise. Named readers first fetch the member through SafeGetNamedValue, then delegate to
 * the matching value reader, and typed numbers are casts of the double from SafeGetNumber. Paired
 * Create methods write Point, Size, Color, alignment, Uri and Guid values in the same shapes the
 * readers accept, so values round-trip. String-to-enum alignment readers are the exception: they
 * throw for unknown text rather than defaulting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Deal with all the stupidity we have to put up to work with JSON.
    /// </summary>
    public static class JsonExtension
    {
        /// <summary>
        /// Only the JSON null value answers true; every other value type, including an empty string
        /// or zero, returns false.
        /// </summary>
        public static bool IsNull (this IJsonValue jsonValue)
        {
            if (jsonValue.ValueType != JsonValueType.Null)
                return false;

            return true;
        }


        /// <summary>
        /// Renders any primitive as text: booleans become "True" or "False", strings pass through
        /// unchanged, and arrays, objects, JSON null or a C# null give defaultValue. Numbers are
        /// first cast to the type named by jsonNumberAs, then formatted with the invariant culture,
        /// so 3.9 read as Int32 yields "3", while the default Float64 keeps "3.9".
        /// </summary>
        public static string SafeGetPrimitiveString (this IJsonValue jsonValue, JsonNumberAs jsonNumberAs = JsonNumberAs.Float64, string defaultValue = null)
        {
            if (jsonValue == null)
                return defaultValue;

            switch (jsonValue.ValueType)
            {
                case JsonValueType.Null:   return defaultValue;

                case JsonValueType.Boolean:
                {
                    return jsonValue.GetBoolean().ToString();
                }

                case JsonValueType.Number:
                {
                    switch (jsonNumberAs)
                    {
                        case JsonNumberAs.Int8:    return ((sbyte)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.Int16:   return ((short)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.Int32:   return ((int)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.Int64:   return ((long)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.UInt8:   return ((byte)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.UInt16:  return ((ushort)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.UInt32:  return ((uint)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.UInt64:  return ((ulong)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        case JsonNumberAs.Float32: return ((float)jsonValue.GetNumber()).ToString(CultureInfo.InvariantCulture);
                        // Float64 and any unlisted JsonNumberAs value format the raw double.
                        default:                   return jsonValue.GetNumber().ToString(CultureInfo.InvariantCulture);
                    }
                }

                case JsonValueType.String:
                {
                    return jsonValue.GetString();
                }

                case JsonValueType.Array:  return defaultValue;
                case JsonValueType.Object: return defaultValue;
                default:                   return defaultValue;
            }
        }

        /// <summary>
        /// Non-string values, including JSON null and numbers, return defaultValue, so 42 is not
        /// converted to "42" here; SafeGetPrimitiveString does that.
        /// </summary>
        public static string SafeGetString (this IJsonValue jsonValue, string defaultValue = null)
        {
            if (jsonValue.ValueType != JsonValueType.String)
                return defaultValue;

            return jsonValue.GetString();
        }


        /// <summary>
        /// A non-string value becomes the empty string before Path.GetExtension, so the result is
        /// "" rather than null; "photo.jpg" yields ".jpg".
        /// </summary>
        public static string SafeGetFileExtension (this IJsonValue jsonValue)
        {
            return Path.GetExtension(jsonValue.SafeGetString(string.Empty));
        }
        

        /// <summary>
        /// Every typed numeric reader below funnels through this check, so a string like "5" is not
        /// parsed and yields the default.
        /// </summary>
        public static double SafeGetNumber (this IJsonValue jsonValue, double defaultValue = 0)
        {
            if (jsonValue.ValueType != JsonValueType.Number)
                return defaultValue;

            return jsonValue.GetNumber();
        }


        public static bool SafeGetBoolean (this IJsonValue jsonValue, bool defaultValue = false)
        {
            if (jsonValue.ValueType != JsonValueType.Boolean)
                return defaultValue;

            return jsonValue.GetBoolean();
        }


        /// <summary>
        /// Unlike SafeGetBoolean, a non-boolean value gives null, letting callers tell an absent
        /// flag from an explicit false.
        /// </summary>
        public static bool? SafeGetNullableBoolean(this IJsonValue jsonValue)
        {
            if (jsonValue.ValueType != JsonValueType.Boolean)
                return null;

            return jsonValue.GetBoolean();
        }


        public static JsonObject SafeGetObject (this IJsonValue jsonValue, JsonObject defaultValue = null)
        {
            if (jsonValue.ValueType != JsonValueType.Object)
                return defaultValue;

            return jsonValue.GetObject();
        }


        public static JsonArray SafeGetArray (this IJsonValue jsonValue, JsonArray defaultValue = null)
        {
            if (jsonValue.ValueType != JsonValueType.Array)
                return defaultValue;

            return jsonValue.GetArray();
        }


        /// <summary>
        /// The integral readers cast the double, which truncates toward zero: 2.9 becomes 2 and
        /// -2.9 becomes -2.
        /// </summary>
        public static float SafeGetFloat32 (this IJsonValue jsonValue, float defaultValue = 0)
        {
            return (float)jsonValue.SafeGetNumber(defaultValue);
        }


        public static long SafeGetInt64 (this IJsonValue jsonValue, long defaultValue = 0)
        {
            return (long)jsonValue.SafeGetNumber(defaultValue);
        }


        public static int SafeGetInt32 (this IJsonValue jsonValue, int defaultValue = 0)
        {
            return (int)jsonValue.SafeGetNumber(defaultValue);
        }


        public static ulong SafeGetUInt64 (this IJsonValue jsonValue, ulong defaultValue = 0)
        {
            return (ulong)jsonValue.SafeGetNumber(defaultValue);
        }


        public static uint SafeGetUInt32 (this IJsonValue jsonValue, uint defaultValue = 0)
        {
            return (uint)jsonValue.SafeGetNumber(defaultValue);
        }


        public static short SafeGetInt16 (this IJsonValue jsonValue, short defaultValue = 0)
        {
            return (short)jsonValue.SafeGetNumber(defaultValue);
        }


        public static ushort SafeGetUInt16 (this IJsonValue jsonValue, ushort defaultValue = 0)
        {
            return (ushort)jsonValue.SafeGetNumber(defaultValue);
        }


        public static sbyte SafeGetInt8 (this IJsonValue jsonValue, sbyte defaultValue = 0)
        {
            return (sbyte)jsonValue.SafeGetNumber(defaultValue);
        }


        public static byte SafeGetUInt8 (this IJsonValue jsonValue, byte defaultValue = 0)
        {
            return (byte)jsonValue.SafeGetNumber(defaultValue);
        }


        /// <summary>
        /// Parses with DateTimeOffset.TryParse in the current culture; a non-string or unparsable
        /// value returns MinValue, which callers must treat as "no date".
        /// </summary>
        public static DateTimeOffset SafeGetDateTimeOffset (this IJsonValue jsonValue)
        {
            string value = jsonValue.SafeGetString();
            if (value == null)
                return DateTimeOffset.MinValue;

            DateTimeOffset dateTimeOffset;
            if (!DateTimeOffset.TryParse(value, out dateTimeOffset))
                return DateTimeOffset.MinValue;

            return dateTimeOffset;
        }


        /// <summary>
        /// Same parsing as SafeGetDateTimeOffset, but failure is reported as null instead of
        /// MinValue.
        /// </summary>
        public static DateTimeOffset? SafeGetNullableDateTimeOffset(this IJsonValue jsonValue)
        {
            string value = jsonValue.SafeGetString();
            if (value == null)
                return null;

            DateTimeOffset dateTimeOffset;
            if (!DateTimeOffset.TryParse(value, out dateTimeOffset))
                return null;

            return dateTimeOffset;
        }




        /*
         *  IJsonValue == null is a C# null (e.g. undefined in JavaScript), and not the same as the JSON null value (an actual null value in JSON).
         *  The only way to access the JSON null value is with JsonValue.CreateValueFromString("null").
         */
        public static bool IsNamedNull (this JsonObject jsonObject, string name)
        {
            // A missing key answers false, so absent and explicitly null members stay
            // distinguishable.
            if (!jsonObject.ContainsKey(name))
                return false;

            return jsonObject.GetNamedValue(name).IsNull();
        }


        /// <summary>
        /// The ContainsKey check returns defaultValue for an absent key before GetNamedValue is
        /// reached. Every named reader relies on this returning null when the key is missing, so
        /// changing the default here changes all of them.
        /// </summary>
        public static JsonValue SafeGetNamedValue(this JsonObject jsonObject, string name, JsonValue defaultValue = null)
        {
            if (!jsonObject.ContainsKey(name))
                return defaultValue;

            return jsonObject.GetNamedValue(name, defaultValue);
        }


        /// <summary>
        /// Missing members and non-string members both collapse to defaultValue.
        /// </summary>
        public static string SafeGetNamedString(this JsonObject jsonObject, string name, string defaultValue = null)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetString(defaultValue);
        }


        /// <summary>
        /// Missing members give "", the same result SafeGetFileExtension gives for non-string
        /// values.
        /// </summary>
        public static string SafeGetNamedFileExtension (this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return string.Empty;

            return jsonValue.SafeGetFileExtension();
        }


        /// <summary>
        /// Both a missing key and a non-number value yield defaultValue; the typed named readers
        /// below cast this result, so they share both fallbacks.
        /// </summary>
        public static double SafeGetNamedNumber(this JsonObject jsonObject, string name, double defaultValue = 0)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetNumber(defaultValue);
        }


        public static bool SafeGetNamedBoolean(this JsonObject jsonObject, string name, bool defaultValue = false)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetBoolean(defaultValue);
        }


        public static bool? SafeGetNamedNullableBoolean(this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return null;

            return jsonValue.SafeGetNullableBoolean();
        }


        public static JsonObject SafeGetNamedObject(this JsonObject jsonObject, string name, JsonObject defaultValue = null)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetObject(defaultValue);
        }


        public static JsonArray SafeGetNamedArray(this JsonObject jsonObject, string name, JsonArray defaultValue = null)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetArray(defaultValue);
        }


        public static float SafeGetNamedFloat32(this JsonObject jsonObject, string name, float defaultValue = 0)
        {
            return (float)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static long SafeGetNamedInt64(this JsonObject jsonObject, string name, long defaultValue = 0)
        {
            return (long)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        /// <summary>
        /// Unlike SafeGetNamedInt64, absence or a non-number gives null rather than a default, and
        /// a present number is truncated toward zero by the cast.
        /// </summary>
        public static long? SafeGetNamedNullableInt64(this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if ((jsonValue == null) || (jsonValue.ValueType != JsonValueType.Number))
                return null;

            return (long)jsonValue.GetNumber();
        }


        public static int SafeGetNamedInt32(this JsonObject jsonObject, string name, int defaultValue = 0)
        {
            return (int)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        /// <summary>
        /// Same rules as SafeGetNamedNullableInt64, with an int cast.
        /// </summary>
        public static int? SafeGetNamedNullableInt32(this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if ((jsonValue == null) || (jsonValue.ValueType != JsonValueType.Number))
                return null;

            return (int)jsonValue.GetNumber();
        }


        public static ulong SafeGetNamedUInt64(this JsonObject jsonObject, string name, ulong defaultValue = 0)
        {
            return (ulong)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static uint SafeGetNamedUInt32(this JsonObject jsonObject, string name, uint defaultValue = 0)
        {
            return (uint)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static short SafeGetNamedInt16(this JsonObject jsonObject, string name, short defaultValue = 0)
        {
            return (short)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static ushort SafeGetNamedUInt16(this JsonObject jsonObject, string name, ushort defaultValue = 0)
        {
            return (ushort)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static sbyte SafeGetNamedInt8(this JsonObject jsonObject, string name, sbyte defaultValue = 0)
        {
            return (sbyte)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        public static byte SafeGetNamedUInt8(this JsonObject jsonObject, string name, byte defaultValue = 0)
        {
            return (byte)jsonObject.SafeGetNamedNumber(name, defaultValue);
        }


        /// <summary>
        /// A missing key gives defaultValue; otherwise the same formatting rules as
        /// SafeGetPrimitiveString apply, including the cast chosen by jsonNumberAs.
        /// </summary>
        public static string SafeGetNamedPrimitiveString (this JsonObject jsonObject, string name, JsonNumberAs jsonNumberAs = JsonNumberAs.Float64, string defaultValue = null)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return defaultValue;

            return jsonValue.SafeGetPrimitiveString(jsonNumberAs, defaultValue);
        }


        /// <summary>
        /// A missing member, a non-string member and an unparsable string all end as MinValue.
        /// </summary>
        public static DateTimeOffset SafeGetNamedDateTimeOffset(this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return DateTimeOffset.MinValue;

            return jsonValue.SafeGetDateTimeOffset();
        }


        public static DateTimeOffset? SafeGetNamedNullableDateTimeOffset(this JsonObject jsonObject, string name)
        {
            var jsonValue = jsonObject.SafeGetNamedValue(name);
            if (jsonValue == null)
                return null;

            return jsonValue.SafeGetNullableDateTimeOffset();
        }




        /// <summary>
        /// Parsing the literal "null" is how this class obtains a JSON null value for writers such
        /// as SafeCreateStringValue, CreateUriValue and the alignment creators.
        /// </summary>
        public static IJsonValue CreateNullValue()
        {
            return JsonValue.Parse("null");
        }


        /// <summary>
        /// A C# null string is written as JSON null instead of failing, so the readers later see a
        /// Null value and fall back to their defaults.
        /// </summary>
        public static IJsonValue SafeCreateStringValue (this string value)
        {
            if (value == null)
                return JsonExtension.CreateNullValue();

            return JsonValue.CreateStringValue(value);
        }


        /// <summary>
        /// Deals with the possibility of a null URL, which isn't valid and indicates the source
        /// isn't speicfying a URL.
        /// </summary>
        public static Uri SafeGetUri (this IJsonValue jsonValue)
        {
            // Empty or whitespace-free empty strings and non-string values return null. Only
            // absolute URIs are accepted, so a relative path such as "/images/a.png" also yields
            // null.
            var uriString = jsonValue.SafeGetString();
            if ((uriString == null) || (uriString.Length == 0))
                return null;

            Uri uri;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
                return uri;

            return null;
        }


        /// <summary>
        /// Deals with the possibility of a null URL, which isn't valid and indicates the source
        /// isn't speicfying a URL.
        /// </summary>
        public static Uri SafeGetNamedUri (this JsonObject jsonObject, string name)
        {
            // Same rules as SafeGetUri, applied to a named member; a missing key reaches the null
            // check as a null string.
            var uriString = jsonObject.SafeGetNamedString(name);
            if ((uriString == null) || (uriString.Length == 0))
                return null;

            Uri uri;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
                return uri;

            return null;
        }


        /// <summary>
        /// AbsoluteUri serializes the full absolute form, which SafeGetUri reads back as long as
        /// the Uri was absolute.
        /// </summary>
        public static IJsonValue CreateUriValue (this Uri value)
        {
            if (value == null)
                return JsonExtension.CreateNullValue();

            return JsonExtension.SafeCreateStringValue(value.AbsoluteUri);
        }




        /// <summary>
        /// Reads an object of the form {"x":..,"y":..}; a non-object gives (0,0), and each missing
        /// or non-number coordinate falls back to 0 on its own.
        /// </summary>
        public static Point SafeGetPoint (this IJsonValue jsonValue)
        {
            var point = jsonValue.SafeGetObject();
            if (point == null)
                return new Point(0.0, 0.0);

            double x = point.SafeGetNamedNumber("x", 0.0);
            double y = point.SafeGetNamedNumber("y", 0.0);

            return new Point(x, y);
        }


        /// <summary>
        /// Delegates with an origin default, so a missing member yields (0,0).
        /// </summary>
        public static Point SafeGetNamedPoint (this JsonObject jsonObject, string name)
        {
            return jsonObject.SafeGetNamedPoint(name, new Point(0.0, 0.0));
        }


        /// <summary>
        /// Each coordinate falls back to its own part of defaultValue: with default (5,7) and
        /// {"x":2}, the result is (2,7).
        /// </summary>
        public static Point SafeGetNamedPoint (this JsonObject jsonObject, string name, Point defaultValue)
        {
            var point = jsonObject.SafeGetNamedObject(name);
            if (point == null)
                return defaultValue;

            double x = point.SafeGetNamedNumber("x", defaultValue.X);
            double y = point.SafeGetNamedNumber("y", defaultValue.Y);

            return new Point(x, y);
        }


        /// <summary>
        /// Writes the {"x","y"} shape read by SafeGetPoint and SafeGetNamedPoint.
        /// </summary>
        public static IJsonValue CreatePointValue(this Point point)
        {
            JsonObject jsonObject = new JsonObject();

            jsonObject.Add("x", JsonValue.CreateNumberValue(point.X));
            jsonObject.Add("y", JsonValue.CreateNumberValue(point.Y));

            return jsonObject;
        }


        /// <summary>
        /// Same as SafeGetPoint but with "left" mapped to X and "top" mapped to Y.
        /// </summary>
        public static Point SafeGetLeftTop(this IJsonValue jsonValue)
        {
            var point = jsonValue.SafeGetObject();
            if (point == null)
                return new Point(0.0, 0.0);

            double x = point.SafeGetNamedNumber("left", 0.0);
            double y = point.SafeGetNamedNumber("top", 0.0);

            return new Point(x, y);
        }


        public static Point SafeGetNamedLeftTop(this JsonObject jsonObject, string name)
        {
            var point = jsonObject.SafeGetNamedObject(name);
            if (point == null)
                return new Point(0.0, 0.0);

            double x = point.SafeGetNamedNumber("left", 0.0);
            double y = point.SafeGetNamedNumber("top", 0.0);

            return new Point(x, y);
        }


        /// <summary>
        /// Writes the {"left","top"} shape, the inverse of SafeGetLeftTop; it is not
        /// interchangeable with CreatePointValue.
        /// </summary>
        public static IJsonValue CreateLeftTopValue(this Point point)
        {
            JsonObject jsonObject = new JsonObject();

            jsonObject.Add("left", JsonValue.CreateNumberValue(point.X));
            jsonObject.Add("top", JsonValue.CreateNumberValue(point.Y));

            return jsonObject;
        }

        /// <summary>
        /// Reads {"width","height"}; a non-object or missing member gives zero for that dimension.
        /// </summary>
        public static Size SafeGetSize(this IJsonValue jsonValue)
        {
            var size = jsonValue.SafeGetObject();
            if (size == null)
                return new Size(0.0, 0.0);

            double width = size.SafeGetNamedNumber("width", 0.0);
            double height = size.SafeGetNamedNumber("height", 0.0);

            return new Size(width, height);
        }


        /// <summary>
        /// A missing member, a non-object or missing fields all give zero dimensions.
        /// </summary>
        public static Size SafeGetNamedSize(this JsonObject jsonObject, string name)
        {
            var size = jsonObject.SafeGetNamedObject(name);
            if (size == null)
                return new Size(0.0, 0.0);

            double width = size.SafeGetNamedNumber("width", 0.0);
            double height = size.SafeGetNamedNumber("height", 0.0);

            return new Size(width, height);
        }


        /// <summary>
        /// Writes the {"width","height"} shape read by SafeGetSize and SafeGetNamedSize.
        /// </summary>
        public static IJsonValue CreateSizeValue(this Size size)
        {
            JsonObject jsonObject = new JsonObject();

            jsonObject.Add("width", JsonValue.CreateNumberValue(size.Width));
            jsonObject.Add("height", JsonValue.CreateNumberValue(size.Height));

            return jsonObject;
        }


        public static Color SafeGetColor(this IJsonValue value)
        {
            return ColorTranslator.FromColorString(value.SafeGetString());
        }


        /// <summary>
        /// A missing or non-string member passes null on to ColorTranslator.FromColorString; use
        /// the overload with a default to avoid that.
        /// </summary>
        public static Color SafeGetNamedColor(this JsonObject jsonObject, string name)
        {
            return ColorTranslator.FromColorString(jsonObject.SafeGetNamedString(name));
        }


        public static Color SafeGetNamedColor(this JsonObject jsonObject, string name, Color defaultValue)
        {
            // Null and empty strings both return defaultValue before ColorTranslator is reached.
            string s = jsonObject.SafeGetNamedString(name);
            if (string.IsNullOrEmpty(s))
                return defaultValue;

            return ColorTranslator.FromColorString(s);
        }


        /// <summary>
        /// Color text comes from ColorTranslator.ToColorString, so it is in whatever form
        /// FromColorString reads back.
        /// </summary>
        public static IJsonValue CreateColorValue(this Color color)
        {
            return JsonExtension.SafeCreateStringValue(ColorTranslator.ToColorString(color));
        }


        /// <summary>
        /// Despite the Safe prefix, any text other than "center", "left" or "right" throws,
        /// including a missing or non-string value that arrives here as null. Matching is
        /// case-sensitive, so "Center" also throws.
        /// </summary>
        public static TextAlignment SafeGetTextAlignment(this IJsonValue value)
        {
            switch (value.SafeGetString())
            {
                case "center":  return TextAlignment.Center;
                case "left":    return TextAlignment.Left;
                case "right":   return TextAlignment.Right;
                default:        throw new ArgumentOutOfRangeException("value");
            }
        }


        /// <summary>
        /// Same mapping and throwing rules as SafeGetTextAlignment, applied to a named member.
        /// </summary>
        public static TextAlignment SafeGetNamedTextAlignment(this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name))
            {
                case "center":  return TextAlignment.Center;
                case "left":    return TextAlignment.Left;
                case "right":   return TextAlignment.Right;
                default:        throw new ArgumentOutOfRangeException("name");
            }
        }


        /// <summary>
        /// Alignments outside the three mapped values, such as Justify, throw rather than being
        /// written.
        /// </summary>
        public static IJsonValue CreateTextAlignmentValue(this TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Center:  return JsonExtension.SafeCreateStringValue("center");
                case TextAlignment.Left:    return JsonExtension.SafeCreateStringValue("left");
                case TextAlignment.Right:   return JsonExtension.SafeCreateStringValue("right");
                default:                    throw new ArgumentOutOfRangeException("textAlignment");
            }
        }


        /// <summary>
        /// Accepts the same three lowercase strings as the TextAlignment readers; any other value,
        /// including null, throws.
        /// </summary>
        public static HorizontalAlignment SafeGetHorizontalAlignment(this IJsonValue value)
        {
            switch (value.SafeGetString())
            {
                case "center":  return HorizontalAlignment.Center;
                case "left":    return HorizontalAlignment.Left;
                case "right":   return HorizontalAlignment.Right;
                default:        throw new ArgumentOutOfRangeException("value");
            }
        }


        /// <summary>
        /// Same mapping and throwing rules as SafeGetHorizontalAlignment, applied to a named
        /// member.
        /// </summary>
        public static HorizontalAlignment SafeGetNamedHorizontalAlignment(this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name))
            {
                case "center":  return HorizontalAlignment.Center;
                case "left":    return HorizontalAlignment.Left;
                case "right":   return HorizontalAlignment.Right;
                default:        throw new ArgumentOutOfRangeException("name");
            }
        }


        /// <summary>
        /// Stretch and any other unmapped alignment throw rather than being written.
        /// </summary>
        public static IJsonValue CreateHorizontalAlignmentValue(this HorizontalAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case HorizontalAlignment.Center:    return JsonExtension.SafeCreateStringValue("center");
                case HorizontalAlignment.Left:      return JsonExtension.SafeCreateStringValue("left");
                case HorizontalAlignment.Right:     return JsonExtension.SafeCreateStringValue("right");
                default:                            throw new ArgumentOutOfRangeException("textAlignment");
            }
        }


        /// <summary>
        /// The JSON text uses "middle" for VerticalAlignment.Center, so "center" is rejected and
        /// throws, as does null or any other text.
        /// </summary>
        public static VerticalAlignment SafeGetVerticalAlignment(this IJsonValue value)
        {
            switch (value.SafeGetString())
            {
                case "top":    return VerticalAlignment.Top;
                case "middle": return VerticalAlignment.Center;
                case "bottom": return VerticalAlignment.Bottom;
                default:        throw new ArgumentOutOfRangeException("value");
            }
        }


        /// <summary>
        /// Same mapping and throwing rules as SafeGetVerticalAlignment, applied to a named member.
        /// </summary>
        public static VerticalAlignment SafeGetNamedVerticalAlignment(this JsonObject jsonObject, string name)
        {
            switch (jsonObject.SafeGetNamedString(name))
            {
                case "top":     return VerticalAlignment.Top;
                case "middle":  return VerticalAlignment.Center;
                case "bottom":  return VerticalAlignment.Bottom;
                default:        throw new ArgumentOutOfRangeException("name");
            }
        }


        /// <summary>
        /// Writes Center as "middle" to match the readers; Stretch throws.
        /// </summary>
        public static IJsonValue CreateVerticalAlignmentValue(this VerticalAlignment verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:    return JsonExtension.SafeCreateStringValue("top");
                case VerticalAlignment.Center: return JsonExtension.SafeCreateStringValue("middle");
                case VerticalAlignment.Bottom: return JsonExtension.SafeCreateStringValue("bottom");
                default:                            throw new ArgumentOutOfRangeException("verticalAlignment");
            }
        }


        /// <summary>
        /// Missing, empty, non-string and unparsable values all collapse to Guid.Empty, so callers
        /// cannot tell them apart from a stored empty Guid.
        /// </summary>
        public static Guid SafeGetGuid(this IJsonValue value)
        {
            var valueString = value.SafeGetString();
            if (string.IsNullOrEmpty(valueString))
                return Guid.Empty;

            Guid id;
            if (Guid.TryParse(valueString, out id))
                return id;

            return Guid.Empty;
        }


        /// <summary>
        /// Delegates with Guid.Empty as the fallback.
        /// </summary>
        public static Guid SafeGetNamedGuid(this JsonObject jsonObject, string name)
        {
            return jsonObject.SafeGetNamedGuid(name, Guid.Empty);
        }


        /// <summary>
        /// A missing, empty or unparsable member returns defaultValue.
        /// </summary>
        public static Guid SafeGetNamedGuid(this JsonObject jsonObject, string name, Guid defaultValue)
        {
            var valueString = jsonObject.SafeGetNamedString(name);
            if (string.IsNullOrEmpty(valueString))
                return defaultValue;

            Guid id;
            if (Guid.TryParse(valueString, out id))
                return id;

            return defaultValue;
        }


        /// <summary>
        /// Guid.ToString produces the hyphenated "D" format, which Guid.TryParse in SafeGetGuid
        /// reads back.
        /// </summary>
        public static IJsonValue CreateGuidValue (this Guid guid)
        {
            return JsonExtension.SafeCreateStringValue(guid.ToString());
        }


        /// <summary>
        /// Invalid elements are not dropped: each becomes Guid.Empty, so the element count is kept.
        /// The Select is lazy, so parsing reruns on every enumeration and sees later changes to the
        /// array.
        /// </summary>
        public static IEnumerable<Guid> SafeGetGuids(this IJsonValue value)
        {
            var jsonArray = value.SafeGetArray();
            if (jsonArray == null)
                return Enumerable.Empty<Guid>();
            
            return jsonArray.Select((element) => { return element.SafeGetGuid(); });
        }


        /// <summary>
        /// A missing or non-array member yields an empty sequence; elements follow the same lazy
        /// Guid.Empty rules as SafeGetGuids.
        /// </summary>
        public static IEnumerable<Guid> SafeGetNamedGuids(this JsonObject jsonObject, string name)
        {
            var jsonArray = jsonObject.SafeGetNamedArray(name);
            if (jsonArray == null)
                return Enumerable.Empty<Guid>();
            
            return jsonArray.Select((element) => { return element.SafeGetGuid(); });
        }


        /// <summary>
        /// Writes one string per Guid in input order, the shape SafeGetGuids reads back; an empty
        /// sequence gives an empty array.
        /// </summary>
        public static IJsonValue CreateGuidsValue (this IEnumerable<Guid> guids)
        {
            JsonArray jsonArray = new JsonArray();

            foreach (var guid in guids)
                jsonArray.Add(JsonExtension.SafeCreateStringValue(guid.ToString()));
            
            return jsonArray;
        }
    }
}
