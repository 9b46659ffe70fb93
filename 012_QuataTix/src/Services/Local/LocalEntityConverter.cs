/*
 * Copies the stored fields of a LocalAsset row into a new Asset model object; any Asset member not
 * set here keeps its default value.
 */
namespace QuataTix.Services.Local
{
    using QuataTix.Models.Local.Entities;
    using QuataTix.Models.Assets;

    /// <summary>
    /// ローカル データベースで利用するエンティティのコンバータを提供します。
    /// このクラスは静的メンバーのみを公開します。
    /// </summary>
    static class LocalEntityConverter
    {
        /// <summary>
        /// Extension method, so callers can write localAsset.ToAsset() on rows read from the
        /// database.
        /// </summary>
        public static Asset ToAsset(this LocalAsset localAsset)
        {
            return new Asset
            {
                LocalId = localAsset.LocalId,
                RemoteId = localAsset.RemoteId,
                Description = localAsset.Description,
                Extension = localAsset.Extension,
                LocalUri = localAsset.LocalUri,
            };
        }
    }
}
