/*
 * Carries the cards about to be removed together with a cancel flag that a handler can set. The
 * sequence is kept as the reference given.
 */
using System.Collections.Generic;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Desktop
{
    public sealed class RemoveCardArgs
    {
        readonly IEnumerable<ICardViewModel> _items;

        public RemoveCardArgs(IEnumerable<ICardViewModel> items)
        {
            _items = items;
        }

        public bool IsCanceled { get; set; }

        public IEnumerable<ICardViewModel> Items
        {
            get { return _items; }
        }
    }
}
