/*
 * Holds one thumbnail generation's small and medium URLs. GetUrl maps ThumbnailSize.Big to
 * MediumUrl and every other size value to SmallUrl.
 */
using DravoNia.UI;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class DocumentThumbnailUrls
    {
        public DocumentThumbnailUrls(long generation, string smallUrl, string mediumUrl)
        {
            Generation = generation;
            SmallUrl = smallUrl;
            MediumUrl = mediumUrl;
        }

        public long Generation { get; }

        public string SmallUrl { get; }

        public string MediumUrl { get; }

        /// <summary>
        /// 指定したサイズに基づいて、URLを取得する。
        /// </summary>
        public string GetUrl(ThumbnailSize size) => size == ThumbnailSize.Big ? this.MediumUrl : this.SmallUrl;
    }
}
