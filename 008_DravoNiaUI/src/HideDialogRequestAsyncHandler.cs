/*
 * Parameterless callback returning a Task, held by IDialogEvent as HideDialogRequestAsync.
 */
using System.Threading.Tasks;

namespace DravoNia.UI
{
    public delegate Task HideDialogRequestAsyncHandler();
}
