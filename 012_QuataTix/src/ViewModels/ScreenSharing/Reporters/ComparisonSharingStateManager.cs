/*
 * Keeps the last known page and author of each document in a comparison layout, the slot order of
 * each, and the card last shown fullscreen, and rebuilds sharing snapshots from them.
 * UpdateComparisonState replaces the layout and the document set, while UpdateCurrentPage records
 * page moves between those updates. The two TryGet methods read this stored state and return false
 * when it is not enough to build a snapshot. Clear resets everything, so no comparison state is
 * returned until a layout is set again.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed class ComparisonSharingStateManager
    {
        private GridLayout _layout;
        private readonly Dictionary<long, DocumentState> _documentStateDictionary;
        /// <summary>
        /// Slot order per document id. Only documents with an entry here go into the comparison
        /// snapshot, so an id added by UpdateCurrentPage alone is left out of it until a tag with
        /// an order arrives.
        /// </summary>
        private readonly Dictionary<long, int> _documentOrder;
        private CardViewModel _currentItem;

        public ComparisonSharingStateManager()
        {
            _documentOrder = new Dictionary<long, int>();
            _documentStateDictionary = new Dictionary<long, DocumentState>();
        }

        public void UpdateComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags)
        {
            _layout = layout;

            // Mark and sweep: every known document starts as missing and is unmarked if a tag
            // names it. Documents no longer in the layout are then dropped, while surviving ones
            // keep their state object.
            foreach (var item in _documentStateDictionary)
                item.Value.IsMissing = true;

            foreach (var tag in tags)
            {
                DocumentState state;
                if (!_documentStateDictionary.TryGetValue(tag.DocumentPageTag.Id, out state))
                {
                    // The author is taken only when the state is first created. A later tag for
                    // the same id updates the page but keeps the first author, and if one id
                    // appears twice in tags, the later tag's page and order win.
                    state = new DocumentState(tag.DocumentPageTag.Author);
                    _documentStateDictionary.Add(tag.DocumentPageTag.Id, state);
                }
                state.CurrentPage = tag.DocumentPageTag.Page;
                state.IsMissing = false;

                if (_documentOrder.ContainsKey(tag.DocumentPageTag.Id))
                    _documentOrder[tag.DocumentPageTag.Id] = tag.Order;
                else
                    _documentOrder.Add(tag.DocumentPageTag.Id, tag.Order);
            }
            // The ids are copied with ToList first because removing from a Dictionary while
            // enumerating it throws.
            foreach (long documentId in _documentStateDictionary
                .Where(entry => entry.Value.IsMissing)
                .Select(entry => entry.Key).ToList())
            {
                _documentStateDictionary.Remove(documentId);
                _documentOrder.Remove(documentId);
            }

            _currentItem = null;
        }

        public void UpdateCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel, bool isFullscreenDocument)
        {
            DocumentState state;
            if (!_documentStateDictionary.TryGetValue(documentPageTag.Id, out state))
            {
                state = new DocumentState(documentPageTag.Author);
                _documentStateDictionary.Add(documentPageTag.Id, state);
            }
            state.CurrentPage = documentPageTag.Page;

            if (isFullscreenDocument)
                _currentItem = cardViewModel;
        }
        
        public void Clear()
        {
            _layout = null;
            _documentOrder.Clear();
            _documentStateDictionary.Clear();
            _currentItem = null;
        }

        public bool TryGetComparisonSharingState(out ComparisonSharingState state)
        {
            if (_layout == null)
            {
                state = null;
                return false;
            }

            List<DocumentTagWithOrder> tags = new List<DocumentTagWithOrder>();
            foreach (var item in _documentStateDictionary)
            {
                if (_documentOrder.ContainsKey(item.Key))
                {
                    var order = _documentOrder[item.Key];
                    var tag = new DocumentPageTag(item.Key, item.Value.CurrentPage, item.Value.Author, DocumentAttachment.Latest);
                    tags.Add(new DocumentTagWithOrder(tag, order));
                }
            }

            state = new ComparisonSharingState(_layout, tags);
            return true;
        }

        /// <summary>
        /// Needs a stored page for documentId, a recorded fullscreen card and a usable screen size.
        /// The card is the last one recorded by UpdateCurrentPage, not one looked up by documentId.
        /// </summary>
        public bool TryGetFullscreenSharingState(long documentId, out FullscreenSharingState state)
        {
            DocumentState documentState;
            if (!_documentStateDictionary.TryGetValue(documentId, out documentState))
            {
                state = null;
                return false;
            }

            if (_currentItem == null)
            {
                state = null;
                return false;
            }

            var screenSize = _currentItem.ScreenSize;
            // A width or height that Math2D.IsNaNOrInfinityOrZero flags with tolerance 1e-10, for
            // example a width of 0, yields false rather than a snapshot.
            if (Math2D.IsNaNOrInfinityOrZero(screenSize.Width, 1e-10) || Math2D.IsNaNOrInfinityOrZero(screenSize.Height, 1e-10))
            {
                state = null;
                return false;
            }

            var documentPageTag = new DocumentPageTag(documentId, documentState.CurrentPage, documentState.Author, DocumentAttachment.Latest);
            state = new FullscreenSharingState(documentPageTag, _currentItem);
            return true;
        }
    }
}
