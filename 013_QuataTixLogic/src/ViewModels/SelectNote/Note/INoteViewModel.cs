/*
 * One note in the list: selectable, clickable and checkable, with a title and a Guid id.
 */
using DravoNia.UI.Lite;
using System;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
    public interface INoteViewModel : ISelectableViewModel, IClickableViewModel, ICheckableItemViewModel
    {
        string Title { get; }
        Guid Id { get; }
    }
}
