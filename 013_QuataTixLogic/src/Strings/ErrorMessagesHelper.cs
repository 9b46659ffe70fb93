/*
 * Supplies validation error text by reading a fixed resource key through the shared ResourceLoader
 * each time a property is read, so messages come from whichever loader is currently assigned.
 */
namespace QuataTix.Logic.Strings
{
	using System.Text;
	using Windows.ApplicationModel.Resources;
	using Microsoft.Practices.Prism.StoreApps;
	using Microsoft.Practices.Prism.StoreApps.Interfaces;

	public static class ErrorMessagesHelper
	{
		static ErrorMessagesHelper()
		{
			// Default loader wraps the platform ResourceLoader in the Prism adapter, so the
			// message properties work without any setup.
			ResourceLoader = new ResourceLoaderAdapter(new ResourceLoader());
		}

		/// <summary>
		/// Assigning another IResourceLoader redirects every message below; assigning null makes
		/// every property throw on read.
		/// </summary>
		public static IResourceLoader ResourceLoader { get; set; }

		public static string RequiredErrorMessage          { get { return ResourceLoader.GetString("Code_ErrorRequired"); } }
		public static string IncorrectInputErrorMessage    { get { return ResourceLoader.GetString("Code_ErrorIncorrectInput"); } }
		public static string PasswordLengthErrorMessage    { get { return ResourceLoader.GetString("Code_ErrorPasswordLength"); } }
		public static string SchoolIdRegexErrorMessage     { get { return ResourceLoader.GetString("Code_ErrorSchoolId"); } }
		public static string MissmatchConfirmPasswordErrorMessage { get { return ResourceLoader.GetString("Code_ErrorMissmatchConfirmPassword"); } }

		public static string IntegerRequiredErrorMessage   { get { return ResourceLoader.GetString("Code_ErrorInteger"); } }

        /// <summary>
        /// Keys here lack the Code_Error prefix used above and are passed exactly as written.
        /// </summary>
        public static string InvalidUrlErrorMessage { get { return ResourceLoader.GetString("Code_InvalidUrl"); } }
        public static string HttpOrHttpsRequiredErrorMessage { get { return ResourceLoader.GetString("Code_HttpOrHttpsRequired"); } }

    }
}
