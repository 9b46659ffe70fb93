/*
 * Holds submit document view models and stores the latest grid layout passed to
 * NotifyLayoutChanged, then raises LayoutChanged so subscribers can read Layout.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using System;
    using System.Collections.ObjectModel;
    using DravoNia.UI.Lite;

    public sealed class CompareDocumentCollection : ObservableCollection<ISubmitDocumentViewModel>, IRealTimeLayoutObserver
    {
        GridLayout _layout;
        public GridLayout Layout { get { return _layout; } }
        public event EventHandler LayoutChanged;
        public void NotifyLayoutChanged(GridLayout layout)
        {
            _layout = layout;
            // Raised on every call with subscribers, even when the layout is unchanged or null.
            if (LayoutChanged != null)LayoutChanged(this, EventArgs.Empty);
        }
    }
}
