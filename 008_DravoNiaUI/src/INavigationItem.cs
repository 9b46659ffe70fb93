namespace DravoNia.UI
{
    /// <summary>
    /// List item that can lead on to a next level.
    /// </summary>
    public interface INavigationItem
    {
        bool HasNext { get; }
    }
}
