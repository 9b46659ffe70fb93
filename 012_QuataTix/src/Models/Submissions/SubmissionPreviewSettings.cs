/*
 * Stores how submissions are previewed, as a masking flag plus an ordering or display mode, and
 * round-trips it through a JSON object with the keys is_masked and preview_mode. ToJson turns the
 * mode into a fixed string through ModeToString, and FromJson turns it back through StringToMode.
 */
using Windows.Data.Json;
using DravoNia.Foundation;

namespace QuataTix.Models.Submissions
{
    public struct SubmissionPreviewSettings
    {
        /// <summary>
        /// Unmasked, in ascending timestamp order; FromJson also returns this when its input does
        /// not parse.
        /// </summary>
        public static readonly SubmissionPreviewSettings Default = new SubmissionPreviewSettings(false, SubmissionPreviewMode.OrderByTimestampAscending);

        private readonly bool _isMasked;
        private readonly SubmissionPreviewMode _mode;

        public SubmissionPreviewSettings(bool isMasked, SubmissionPreviewMode mode)
        {
            _isMasked = isMasked;
            _mode = mode;
        }

        public bool IsMasked {  get { return _isMasked; } }

        public SubmissionPreviewMode Mode { get { return _mode; } }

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
                // Any mode without its own string is written as submission_order, so it reads back
                // as OrderByTimestampAscending.
                default:
                    return "submission_order";
            }
        }

        private static SubmissionPreviewMode StringToMode(string value)
        {
            if (string.Equals("update_order", value)) return SubmissionPreviewMode.OrderByTimestampDescending;
            if (string.Equals("sign_in_id_order", value)) return SubmissionPreviewMode.OrderBySignInId;
            if (string.Equals("name_display_off", value)) return SubmissionPreviewMode.SuppressName;
            // Any other string gives ascending timestamp order, including submission_order and
            // unknown text; "UPDATE_ORDER" also lands here because string.Equals compares
            // ordinally and case-sensitively.
            return SubmissionPreviewMode.OrderByTimestampAscending;
        }

        public string ToJson()
        {
            var container = new JsonObject();
            container.Add("is_masked", JsonValue.CreateBooleanValue(_isMasked));
            container.Add("preview_mode", JsonExtension.SafeCreateStringValue(ModeToString(_mode)));
            return container.Stringify();
        }

        public static SubmissionPreviewSettings FromJson(string jsonString)
        {
            JsonObject container;
            // Text that is not a JSON object yields Default instead of an exception.
            if (!JsonObject.TryParse(jsonString, out container)) return Default;

            var isMasked = container.SafeGetNamedBoolean("is_masked");
            var mode = StringToMode(container.SafeGetNamedString("preview_mode"));
            return new SubmissionPreviewSettings(isMasked, mode);
        }
    }
}
