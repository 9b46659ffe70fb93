using System.Windows.Input;

namespace DravoNia.UI
{
    /// <summary>
    /// List item that runs its own command when clicked.
    /// </summary>
    public interface IClickableItem
    {
        ICommand ClickCommand { get; }
    }
}
