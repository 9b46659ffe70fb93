/*
 * Supplies localized validation error messages. Each property looks up a fixed resource key
 * through the replaceable ResourceLoader every time it is read.
 */
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels
{
    public static class ErrorMessagesHelper
    {
        /// <summary>
        /// Installs a default adapter over the platform resource loader before any message property
        /// is read.
        /// </summary>
        static ErrorMessagesHelper()
        {
            ResourceLoader = new ResourceLoaderAdapter(new Windows.ApplicationModel.Resources.ResourceLoader());
        }

        /// <summary>
        /// Replacing the loader changes what every message property returns from the next read on,
        /// since no string is cached.
        /// </summary>
        public static IResourceLoader ResourceLoader { get; set; }

        /// <summary>
        /// The lookup runs on each access, so the text follows whichever loader is set at that
        /// moment.
        /// </summary>
        public static string RequiredErrorMessage { get { return ResourceLoader.GetString("Code_ErrorRequired"); } }
        public static string IncorrectInputErrorMessage { get { return ResourceLoader.GetString("Code_ErrorIncorrectInput"); } }
        public static string PasswordLengthErrorMessage { get { return ResourceLoader.GetString("Code_ErrorPasswordLength"); } }
        public static string SchoolIdRegexErrorMessage { get { return ResourceLoader.GetString("Code_ErrorSchoolId"); } }
        public static string MissmatchConfirmPasswordErrorMessage { get { return ResourceLoader.GetString("Code_ErrorMissmatchConfirmPassword"); } }
        public static string IntegerRequiredErrorMessage { get { return ResourceLoader.GetString("Code_ErrorInteger"); } }
        public static string InvalidUrlErrorMessage { get { return ResourceLoader.GetString("Code_InvalidUrl"); } }
        public static string HttpOrHttpsRequiredErrorMessage { get { return ResourceLoader.GetString("Code_HttpOrHttpsRequired"); } }
    }
}
