/*
 * Keeps the submit-document view models to compare, together with the latest grid layout that a
 * layout source pushes in.
 */
using DravoNia.UI.Lite;
using System;
using System.Collections.ObjectModel;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class CompareDocumentCollection : ObservableCollection<ISubmitDocumentViewModel>, IRealTimeLayoutObserver
    {
        private GridLayout _layout;

        public GridLayout Layout { get { return _layout; } }

        public event EventHandler LayoutChanged;

        public void NotifyLayoutChanged(GridLayout layout)
        {
            // The layout is stored before the event is raised, so handlers that read Layout see
            // the new value.
            _layout = layout;
            if (this.LayoutChanged != null) this.LayoutChanged(this, EventArgs.Empty);
        }
    }
}
