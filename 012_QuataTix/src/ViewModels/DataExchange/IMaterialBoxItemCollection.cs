/*
 * Contract for the contents of one material box folder. It is a collection of items with the
 * folder name, a home-folder flag, a process state, a view mode, item click and delete commands,
 * and an empty-message flag.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
namespace QuataTix.ViewModels.DataExchange
{
    public interface IMaterialBoxItemCollection : ICollection<IMaterialBoxItemViewModel>
    {
        string Name { get; }
        bool IsHomeFolder { get; }

        ProcessState ProcessState { get; }
        BindableCompatListViewMode ViewMode { get; }
        ICommand ItemClickCommand { get; }
        ICommand ItemDeleteCommand { get; }
        bool IsVisibleEmptyMessage { get; }
    }
}
