/*
 * Extension that builds a new ServerCapabilities from a signed-in token's ApiVersion on each call,
 * so nothing is cached.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuataTix.Logic.Models.Remote
{
    public static class SignedInTokenExtension
    {
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "API",
            Justification = "これが最も一般的な略記法である", Scope = "member")]
        public static ServerCapabilities GetCapabilities(this SignedInToken token)
        {
            return new ServerCapabilities(token.ApiVersion);
        }
    }
}
