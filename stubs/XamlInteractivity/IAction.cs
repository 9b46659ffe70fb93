// Stands in for Microsoft.Xaml.Interactivity.IAction (XAML Behaviors SDK, not served).
namespace Microsoft.Xaml.Interactivity
{
    /// <summary>
    /// Something a trigger runs: sender is the object that raised the trigger's event, parameter its arguments.
    /// </summary>
    public interface IAction
    {
        object Execute(object sender, object parameter);
    }
}
