/*
 * Resolves packaged placeholder map images to StorageFile objects. Each public method first picks
 * a small or medium asset URI from the thumbnail size and then loads that file through the
 * app-package URI lookup. Empty and fill placeholders follow the same two-step path, each with its
 * own URI selector.
 */
namespace QuataTix.Models.Cards
{
    using System;
    using System.Threading.Tasks;
    using DravoNia.UI;
    using Windows.Storage;

    public static class MapPlaceHolderImages
    {
        /// <summary>
        /// Only ThumbnailSize.Small maps to the small asset. Every other size value falls back to
        /// the medium image.
        /// </summary>
        private static Uri GetEmptyPlaceHolderImageUri(ThumbnailSize size) =>
            size == ThumbnailSize.Small
                ? new Uri("ms-appx:///QuataTix.Logic/Assets/EmptyMapPlaceHolderSmall.png")
                : new Uri("ms-appx:///QuataTix.Logic/Assets/EmptyMapPlaceHolderMedium.png");
        
        public static async Task<StorageFile> GetEmptyPlaceHolderImageFileAsync(ThumbnailSize size)
        {
            var uri = GetEmptyPlaceHolderImageUri(size);
            return await StorageFile.GetFileFromApplicationUriAsync(uri);
        }

        /// <summary>
        /// Uses the same Small-versus-everything-else rule as the empty selector, so both
        /// placeholder kinds always come in matching sizes.
        /// </summary>
        private static Uri GetFillPlaceHolderImageUri(ThumbnailSize size) =>
            size == ThumbnailSize.Small
                ? new Uri("ms-appx:///QuataTix.Logic/Assets/FillMapPlaceHolderSmall.png")
                : new Uri("ms-appx:///QuataTix.Logic/Assets/FillMapPlaceHolderMedium.png");

        public static async Task<StorageFile> GetFillPlaceHolderImageFileAsync(ThumbnailSize size)
        {
            var uri = GetFillPlaceHolderImageUri(size);
            return await StorageFile.GetFileFromApplicationUriAsync(uri);
        }
    }
}
