/*
 * Presenter for drawn ink, keyed by DXDrawTarget so content and annotation are handled apart: it
 * reports and clears a dirty flag, saves drawn data, flushes asynchronously, and exposes undo,
 * redo and erase commands.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNiaDX;

namespace QuataTix.UI.DX
{
    public interface IDXPresenter
    {
        bool IsLoaded { get; }

        bool IsDrawnDirty(DXDrawTarget target);
        void ClearDrawnDirty(DXDrawTarget target);

        IInkObjectDataSet SaveDrawnData(DXDrawTarget target);

        Task FlushAsync(DXDrawTarget target);

        ICommand UndoStrokesCommand { get; }
        ICommand RedoStrokesCommand { get; }
        ICommand EraseStrokesCommand { get; }
    }
}
