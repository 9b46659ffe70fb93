/*
 * Note item for the compat list that can be checked and clicked, identified by a Guid Id and shown
 * with a Title.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System;

namespace QuataTix.ViewModels.SelectNote.Note
{
    public interface INoteViewModel : DravoNia.Compat.ICompatListItem, ICheckableItem, IClickableItem
    {
        string Title { get; }

        // ノートを識別するためのId。予期せぬ変更はありえず、変更しても処理が正常に動作しない可能性があるので注意
        Guid Id { get; }
    }
}
