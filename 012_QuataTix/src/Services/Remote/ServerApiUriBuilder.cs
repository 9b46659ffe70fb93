/*
 * Formats apiFormat under the invariant culture, so 1.5 never becomes 1,5, and resolves the result
 * against FrontendUri.
 */
using System;
using System.Globalization;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
	static class ServerApiUriBuilder
	{
		public static Uri GetSignedInServerApiUri(this ServerInformation serverInformation, string apiFormat, params object[] parameters)
		{
			return new Uri(serverInformation.FrontendUri, string.Format(CultureInfo.InvariantCulture, apiFormat, parameters));
		}
	}
}
