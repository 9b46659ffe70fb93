/*
 * The contract a presenter exposes to its view source. It tracks whether drawn ink is dirty, saves
 * the ink as a data set, and flushes it asynchronously. It also offers commands to undo, redo and
 * erase strokes. Each ink operation takes a DXDrawTarget, so content and annotation ink are
 * handled separately.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using DravoNia.Foundation;
using DravoNiaDX;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
namespace DravoNia.UI.DX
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
