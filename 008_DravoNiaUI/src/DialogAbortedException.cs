using System;

namespace DravoNia.UI
{
    /// <summary>
    /// Thrown to the awaiter of a dialog's result when the dialog is aborted instead of being
    /// cancelled or submitted.
    /// </summary>
    public sealed class DialogAbortedException : Exception
    {
        public DialogAbortedException() : base("The dialog was aborted.")
        {
        }
    }
}
