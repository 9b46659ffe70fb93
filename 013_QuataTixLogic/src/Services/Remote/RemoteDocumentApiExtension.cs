using System.Globalization;
using DravoNia.Foundation;
using QuataTix.Data;
using Windows.Web.Http.Headers;

namespace QuataTix.Logic.Services.Remote
{
    public static class RemoteDocumentApiExtension
    {
        /// <summary>
        /// Reads the attachment generation from the "DravoNia-Generation" header; returns false
        /// with generation 0 when the header is absent or not a whole number.
        /// </summary>
        public static bool TryGetDocumentAttachmentGeneration(this HttpResponseHeaderCollection headers, out long generation)
        {
            if (!headers.ContainsKey("DravoNia-Generation"))
            {
                generation = 0;
                return false;
            }

            // Invariant culture keeps parsing independent of device locale; a value beyond long
            // range also fails here.
            if (!long.TryParse(headers["DravoNia-Generation"], NumberStyles.Integer, CultureInfo.InvariantCulture, out generation))
            {
                generation = 0;
                return false;
            }

            return true;
        }
    }
}
