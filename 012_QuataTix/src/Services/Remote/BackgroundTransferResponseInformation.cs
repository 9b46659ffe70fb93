/*
 * Wraps a background-transfer ResponseInformation so it satisfies IResponseInformation, handing
 * back the wrapped object's header dictionary directly on each read.
 */
using System.Collections.Generic;
using Windows.Networking.BackgroundTransfer;

namespace QuataTix.Services.Remote
{
    public sealed class BackgroundTransferResponseInformation : IResponseInformation
    {
        readonly ResponseInformation _responseInformation;

        public BackgroundTransferResponseInformation(ResponseInformation responseInformation)
        {
            _responseInformation = responseInformation;
        }

        public IReadOnlyDictionary<string, string> Headers { get { return _responseInformation.Headers; } }

        /// <summary>
        /// Nothing to release here, since the wrapper holds only a reference to the response
        /// information.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
