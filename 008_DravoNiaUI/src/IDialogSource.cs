/*
 * Read-only dialog view: its IDialogEvent, a Foundation ProcessState and an IsEnabled flag.
 */
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public interface IDialogSource
    {
        IDialogEvent DialogEvent { get; }
        ProcessState DialogState { get; }
        bool IsEnabled { get; }
    }
}
