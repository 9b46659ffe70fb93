namespace DravoNia.UI
{
    /// <summary>
    /// List item that shows whether it is checked.
    /// </summary>
    public interface ICheckableItem
    {
        bool IsItemChecked { get; }
    }
}
