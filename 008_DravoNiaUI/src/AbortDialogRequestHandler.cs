/*
 * Parameterless void callback type that IDialogEvent holds as AbortDialogRequest.
 */
namespace DravoNia.UI
{
    public delegate void AbortDialogRequestHandler();
}
