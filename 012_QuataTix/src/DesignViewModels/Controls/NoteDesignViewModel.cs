/*
 * Represents one note row whose Title, selection flag and check flag are settable, while the click
 * command is null, Id is always Guid.Empty and every list view mode reports it enabled.
 */
using DravoNia.Compat;
using DravoNia.UI;
using QuataTix.ViewModels.SelectNote.Note;
using System;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class NoteDesignViewModel : INoteViewModel
    {
        public bool IsEnabled(CompatListViewMode mode)
        {
            return true;
        }

        public bool IsSelected { get; set; }
        public ICommand ClickCommand { get { return null; } }
        public bool IsItemChecked { get; set; }
        public string Title { get; set; }
        public Guid Id { get { return Guid.Empty; } }
    }
}
