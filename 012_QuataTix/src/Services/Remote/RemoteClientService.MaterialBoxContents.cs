/*
 * Fetches a user's material box contents for a document group token and parses the response. Both
 * methods send the same request through RunPersonalUserFunctionAsync, which supplies the user
 * token to the lambda. The first method passes a non-success status to EnsureSuccessStatusCode.
 * The second returns null on a non-success status or on most exceptions, while still letting
 * cancellation and sign-out propagate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using QuataTix.Exceptions;
using DravoNia.Logging;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService :
        IRemoteClientService, IDisposable
    {
        public async Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(
            ISignedInUserCore user,
            string documentGroupToken, CancellationToken cancellationToken)
        {
            // The response stays in a using block so that it is disposed only after parsing has
            // finished reading it.
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                    UncheckGetMaterialBoxContentsAsync(
                        userToken, documentGroupToken, cancelToken),
                user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
            {
                EnsureSuccessStatusCode(response);

                return await ParseMaterialBoxContentsAsync(
                    response, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public async Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(
            ISignedInUserCore user,
            string documentGroupToken, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) =>
                        UncheckGetMaterialBoxContentsAsync(
                            userToken, documentGroupToken, cancelToken),
                    user, cancellationToken)
                    .ConfigureAwait(continueOnCapturedContext: false))
                {
                    // A failed status yields null here instead of going through
                    // EnsureSuccessStatusCode.
                    if (!IsSuccessStatusCode(response)) return null;

                    return await ParseMaterialBoxContentsAsync(
                        response, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (OperationCanceledException)
            {
                // These catches come before the general one, so cancellation is rethrown rather
                // than logged and turned into null.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out also escapes, so callers can react to it instead of seeing an empty
                // result.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including errors while parsing, is logged as a warning and
                // reported as null.
                Log.Warn(ex);
                return null;
            }
        }
    }
}
