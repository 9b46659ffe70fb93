/*
 * Read-only holder pairing a grid layout with its ordered document tags; the list is stored as
 * given, not copied, so a caller's later changes show through Tags.
 */
using QuataTix.UI;
using QuataTix.ViewModels.DataExchange;
using System.Collections.Generic;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters {
    public sealed class ComparisonSharingState {
        private readonly GridLayout _gridLayout;
        private readonly List<DocumentTagWithOrder> _tags;

        public ComparisonSharingState(GridLayout gridLayout, List<DocumentTagWithOrder> tags) {
            _gridLayout = gridLayout;
            _tags = tags;
        }

        public GridLayout GridLayout {
            get { return _gridLayout; }
        }

        public List<DocumentTagWithOrder> Tags {
            get { return _tags; }
        }
    }
}
