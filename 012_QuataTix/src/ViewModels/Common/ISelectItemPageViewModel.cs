/*
 * Page content whose body is a flat list of selectable items.
 */
using System.Collections.Generic;
namespace QuataTix.ViewModels.Common
{
    public interface ISelectItemPageViewModel : IPageContentViewModel
    {
        IEnumerable<IListItemViewModel> Items { get; }
    }
}
