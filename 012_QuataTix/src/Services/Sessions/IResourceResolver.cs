namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// Resolves the files of assets and documents, downloading them when needed.
    /// </summary>
    public interface IResourceResolver : IAssetResolver, IDocumentResolver
    {
    }
}
