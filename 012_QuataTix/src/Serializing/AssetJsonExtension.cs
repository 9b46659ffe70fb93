/*
 * Converts Asset models and per-size thumbnail extension maps to and from Windows.Data.Json
 * objects. Reading and writing mirror each other. On read the isDownloaded flag drops local_uri
 * and local_id, and on write the isUploading flag does the same, so only description, extension
 * and remote_id cross to the remote side. Thumbnails are stored as an object keyed "small" and
 * "medium", each value holding an object with a single "extension" member.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using Windows.Data.Json;

namespace QuataTix.Serializing
{
    public static class AssetJsonExtension
    {
        /// <summary>
        /// Returns null when no object is found under the name; otherwise the found object is
        /// parsed by SafeGetAsset.
        /// </summary>
        public static Asset SafeGetNamedAsset(this JsonObject json, string name, bool isDownloaded)
        {
            var jsonObject = json.SafeGetNamedObject(name);
            if (jsonObject == null)
                return null;

            return SafeGetAsset(jsonObject, isDownloaded);
        }

        private static Asset SafeGetAsset(JsonObject jsonObject, bool isDownloaded)
        {
            var remoteId = jsonObject.SafeGetNamedGuid("remote_id");
            // A downloaded asset must carry a remote id, so an empty Guid rejects it with null;
            // local assets are accepted without one.
            if (remoteId == default(Guid) && isDownloaded)
                return null;

            var description = jsonObject.SafeGetNamedString("description", String.Empty);
            var extension = jsonObject.SafeGetNamedFileExtension("extension");
            // 必ず拡張子は小文字で保存すること
			var cleanedExtension = extension.ToLowerInvariant();

            // Local fields are read only for local data, so a downloaded asset keeps a null
            // LocalUri and an empty Guid LocalId.
            string localUri = null;
            if (!isDownloaded)
                localUri = jsonObject.SafeGetNamedString("local_uri", null);

            Guid localId = default(Guid);
            if (!isDownloaded)
                localId = jsonObject.SafeGetNamedGuid("local_id");

            return new Asset
            {
                Description = description,
                Extension = cleanedExtension,
                LocalUri = localUri,
                LocalId = localId,
                RemoteId = remoteId
            };
        }

        /// <summary>
        /// A null asset becomes a JSON null value instead of being skipped, so the caller's key
        /// still gets a value.
        /// </summary>
        public static IJsonValue CreateAssetValue(this Asset asset, bool isUploading)
        {
            if (asset == null)
                return JsonExtension.CreateNullValue();

            var assetValue = new JsonObject
            {
                {"description", asset.Description.SafeCreateStringValue()},
                {"extension", asset.Extension.SafeCreateStringValue()},
            };

            // An empty Guid remote id is left out of the object entirely rather than written.
            if (asset.RemoteId != default(Guid))
                assetValue.Add("remote_id", asset.RemoteId.CreateGuidValue());

            // Uploading strips both local-only members, matching how SafeGetAsset ignores them for
            // downloaded data.
            if (!isUploading && !String.IsNullOrEmpty(asset.LocalUri))
                assetValue.Add("local_uri", asset.LocalUri.SafeCreateStringValue());

            if (!isUploading && asset.LocalId != default(Guid))
                assetValue.Add("local_id", asset.LocalId.CreateGuidValue());

            return assetValue;
        }

        private static string GetThumbnailExtension(this IJsonValue json)
        {
            // Passing null as the fallback means a value that is not an object yields an empty
            // extension instead of failing.
            var jsonObject = json.SafeGetObject(null);
            if (jsonObject == null)
                return String.Empty;

            return jsonObject.SafeGetNamedFileExtension("extension");
        }

        private static IJsonValue CreateThumbnailExtensionValue(string extension)
        {
            var extensionObject = new JsonObject
            {
                {"extension", extension.SafeCreateStringValue()}
            };

            return extensionObject;
        }

        /// <summary>
        /// Yields pairs lazily, only for the keys present, small before medium; any other key in
        /// the object is ignored.
        /// </summary>
        public static IEnumerable<KeyValuePair<ThumbnailSize, string>> SafeGetNamedThumbnailExtensions(this JsonObject json, string name)
        {
            var thumbnailsJsonObject = json.SafeGetNamedObject(name);
            if (thumbnailsJsonObject == null)
                yield break;

            if (thumbnailsJsonObject.ContainsKey("small"))
            {
                var extention = GetThumbnailExtension(thumbnailsJsonObject["small"]);
                yield return new KeyValuePair<ThumbnailSize, string>(ThumbnailSize.Small, extention);
            }
            if (thumbnailsJsonObject.ContainsKey("medium"))
            {
                var extention = GetThumbnailExtension(thumbnailsJsonObject["medium"]);
                yield return new KeyValuePair<ThumbnailSize, string>(ThumbnailSize.Medium, extention);
            }
        }

        private static string ThumbnailSizeToKey(ThumbnailSize size)
        {
            switch (size)
            {
                case ThumbnailSize.Small: return "small";
                case ThumbnailSize.Medium: return "medium";
                // Only Small and Medium have keys, so writing any other size throws from
                // CreateThumbnailExtensionsValue.
                default: throw new ArgumentOutOfRangeException("size");
            }
        }

        /// <summary>
        /// Builds the inverse of SafeGetNamedThumbnailExtensions; an empty sequence gives an empty
        /// object rather than null.
        /// </summary>
        public static IJsonValue CreateThumbnailExtensionsValue(this IEnumerable<KeyValuePair<ThumbnailSize, string>> thumbnails)
        {
            var thumbnailsValues = new JsonObject();

            foreach (var thumbnailKeyValue in thumbnails)
            {
                var size = ThumbnailSizeToKey(thumbnailKeyValue.Key);
                var thumbnail = CreateThumbnailExtensionValue(thumbnailKeyValue.Value);
                thumbnailsValues.Add(size, thumbnail);
            }

            return thumbnailsValues;
        }
    }
}
