/*
 * Describes one group of list items under a header, and whether the group offers a command.
 */
namespace QuataTix.ViewModels.Common
{
    using System.Collections.Generic;

    public interface IListItemGroupViewModel
    {
        string HeaderText { get; }
        IEnumerable<IListItemViewModel> Items { get; }
        bool HasCommand { get; }
    }
}
