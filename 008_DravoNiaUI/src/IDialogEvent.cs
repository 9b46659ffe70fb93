/*
 * Holds three settable dialog callbacks, for show, asynchronous hide and abort, plus a read-only
 * IsShowing flag.
 */
namespace DravoNia.UI
{
    public interface IDialogEvent
    {
        ShowDialogRequestHandler ShowDialogRequest { get; set; }
        HideDialogRequestAsyncHandler HideDialogRequestAsync { get; set; }
        AbortDialogRequestHandler AbortDialogRequest { get; set; }
        bool IsShowing { get; }
    }
}
