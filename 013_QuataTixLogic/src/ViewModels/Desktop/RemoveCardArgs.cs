/*
 * Carries the cards about to be removed to its handlers, which can set IsCanceled to veto the
 * removal. The item sequence is kept as given.
 */
using System.Collections.Generic;
using DravoNia.UI.Desktop;

namespace QuataTix.Logic.ViewModels.Desktop
{
    public sealed class RemoveCardArgs
    {
        private readonly IEnumerable<ICardViewModel> _items;

        public RemoveCardArgs(IEnumerable<ICardViewModel> items)
        {
            _items = items;
        }

        public bool IsCanceled { get; set; }

        public IEnumerable<ICardViewModel> Items { get { return _items; } }
    }
}
