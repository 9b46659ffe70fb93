using DravoNia.Foundation;
using QuataTix.Data;
using Windows.Web.Http.Headers;
using System;
using System.Globalization;

namespace QuataTix.Logic.Services.Remote
{
    public static class RemoteNoteApiExtension
    {
        /// <summary>
        /// Reads the note version from the "DravoNia-Note-Version" header; returns false with
        /// version 0 when it is missing or unparsable.
        /// </summary>
        public static bool TryGetNoteVersion(this HttpResponseHeaderCollection headers, out long version)
        {
            if (!headers.ContainsKey("DravoNia-Note-Version"))
            {
                version = 0;
                return false;
            }

            // Invariant culture makes "42" parse identically everywhere; overflow past long also
            // returns false.
            if (!long.TryParse(headers["DravoNia-Note-Version"], NumberStyles.Integer, CultureInfo.InvariantCulture, out version))
            {
                version = 0;
                return false;
            }

            return true;
        }
    }
}
