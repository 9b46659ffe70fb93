/*
 * Two parameterless hooks, OnOpened and OnClosed, plus a settable CloseDialog Action.
 */
using System;

namespace DravoNia.UI
{
    public interface IUserDialogViewModel
    {
        void OnOpened();
        void OnClosed();
        Action CloseDialog { get; set; }
    }
}
