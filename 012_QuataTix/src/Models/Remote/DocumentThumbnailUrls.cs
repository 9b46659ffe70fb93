/*
 * Holds the small and medium thumbnail addresses of a document, together with their generation,
 * and picks one of them by requested size.
 */
using DravoNia.UI;

namespace QuataTix.Models.Remote
{
    public sealed class DocumentThumbnailUrls
    {
        #region Constructors

        public DocumentThumbnailUrls(long generation, string smallUrl, string mediumUrl)
        {
            Generation = generation;
            SmallUrl = smallUrl;
            MediumUrl = mediumUrl;
        }

        #endregion

        #region Public properties

        public long Generation { get; }

        public string SmallUrl { get; }

        public string MediumUrl { get; }

        #endregion

        #region Public methods

        public string GetUrl(ThumbnailSize size)
        {
            // Only Medium yields MediumUrl. Small and every other value, including numbers not
            // named in ThumbnailSize, fall back to SmallUrl.
            switch (size)
            {
                case ThumbnailSize.Medium:
                    return MediumUrl;

                case ThumbnailSize.Small:
                default:
                    return SmallUrl;
            }
        }

        #endregion
    }
}
