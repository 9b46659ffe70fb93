/*
 * Contract for a dialog that navigates a stack of pages, exposing the stack depth, back and cancel
 * commands, and two page content slots.
 */
namespace QuataTix.ViewModels.Common
{
    using System.Windows.Input;
    using DravoNia.Foundation;

    public interface IListPageNavigationDialogViewModel
    {
        ProcessState ProcessState { get; }
        int StackDepth { get; }
        bool CanGoBack { get; }
        ICommand GoBackCommand { get; }
        ICommand CancelCommand { get; }
        IPageContentViewModel Content1 { get; }
        IPageContentViewModel Content2 { get; }
    }
}
