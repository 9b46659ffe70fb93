using System;
using Windows.Data.Json;
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Submissions
{
    /// <summary>
    /// Describes the settings for submission preview
    /// </summary>
    public struct SubmissionPreviewSettings
    {
        private readonly bool _isMasked;
        private readonly SubmissionPreviewMode _mode;

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="isMasked">If true, the student's name should be masked in the view.</param>
        /// <param name="mode">The method of ordering the submissions.</param>
        public SubmissionPreviewSettings(bool isMasked, SubmissionPreviewMode mode)
        {
            _isMasked = isMasked;
            _mode = mode;
        }

        /// <summary>
        /// If true, the student's name should be masked in the view.
        /// </summary>
        public bool IsMasked
        {
            get
            {
                return _isMasked;
            }
        }

        /// <summary>
        /// The method of ordering the submissions.
        /// </summary>
        public SubmissionPreviewMode Mode
        {
            get
            {
                return _mode;
            }
        }

        /// <summary>
        /// Unknown enum values fall back to "submission_order", so they persist as ascending order
        /// and read back as OrderByTimestampAscending.
        /// </summary>
        private static string ModeToString(SubmissionPreviewMode mode)

        {
            switch (mode)
            {
                case SubmissionPreviewMode.OrderByTimestampAscending:
                    return "submission_order";
                case SubmissionPreviewMode.OrderByTimestampDescending:
                    return "update_order";
                case SubmissionPreviewMode.OrderBySignInId:
                    return "sign_in_id_order";
                case SubmissionPreviewMode.SuppressName:
                    return "name_display_off";
                default:
                    return "submission_order";
            }
        }

        /// <summary>
        /// Matching is exact and case sensitive; null, empty or unknown strings, including
        /// "submission_order", all map to OrderByTimestampAscending, the same result the default
        /// branch of ModeToString gives.
        /// </summary>
        private static SubmissionPreviewMode StringToMode(string value)
        {
            if (string.Equals("update_order", value))
            {
                return SubmissionPreviewMode.OrderByTimestampDescending;
            }
            else if (string.Equals("sign_in_id_order", value))
            {
                return SubmissionPreviewMode.OrderBySignInId;
            }
            else if (string.Equals("name_display_off", value))
            {
                return SubmissionPreviewMode.SuppressName;
            }
            else
            {
                return SubmissionPreviewMode.OrderByTimestampAscending;
            }
        }

        /// <summary>
        /// Stringify this instance.
        /// </summary>
        /// <returns>JSON object.</returns>
        public string ToJson()
        {
            // Keys "is_masked" and "preview_mode" must stay in step with FromJson, or saved
            // settings silently revert to defaults.
            var json = new JsonObject();
            json.Add("is_masked", JsonValue.CreateBooleanValue(_isMasked));
            json.Add("preview_mode", JsonExtension.SafeCreateStringValue(ModeToString(_mode)));
            return json.Stringify();
        }

        /// <summary>
        /// Create a new instance using JSON
        /// </summary>
        /// <param name="jsonString">JSON that represents an instance of this class.</param>
        /// <returns>A new instance.</returns>
        public static SubmissionPreviewSettings FromJson(string jsonString)
        {
            JsonObject json;
            // Unparseable input yields Default instead of throwing, so a corrupted saved value
            // resets the preview to unmasked ascending order.
            if (!JsonObject.TryParse(jsonString, out json))
            {
                return SubmissionPreviewSettings.Default;
            }
            // Each field falls back on its own, so an object missing one key still keeps the
            // other; a missing "preview_mode" becomes ascending order.
            var isMasked = json.SafeGetNamedBoolean("is_masked", false);
            var mode = StringToMode(json.SafeGetNamedString("preview_mode", null));
            return new SubmissionPreviewSettings(isMasked, mode);
        }

        /// <summary>
        /// The default instance.
        /// </summary>
        public static readonly SubmissionPreviewSettings Default = new SubmissionPreviewSettings(false, SubmissionPreviewMode.OrderByTimestampAscending);
    }
}
