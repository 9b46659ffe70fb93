/*
 * Parameterless void callback type that IDialogEvent holds as ShowDialogRequest.
 */
namespace DravoNia.UI
{
    public delegate void ShowDialogRequestHandler();
}
