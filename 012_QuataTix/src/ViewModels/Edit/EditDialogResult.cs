using System;
using QuataTix.ViewModels.Cards;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// Represents the result of editing in CardMediaPageState.
    /// </summary>
    public sealed class EditDialogResult
    {
        /// <summary>
        /// Gets the default result.
        /// </summary>
        public static readonly EditDialogResult Default = new EditDialogResult(false, null);

        private readonly bool _isCopyCardsRequested;
        private readonly CardViewModel _copyCardRoot;

        /// <summary>
        /// The only way to build a result with a copy requested; a null root is rejected, so
        /// IsCopyCardsRequested true always comes with a root.
        /// </summary>
        public static EditDialogResult RequestCopyCards(CardViewModel copyCardRoot)
        {
            if (copyCardRoot == null)
            {
                throw new ArgumentNullException("copyCardRoot");
            }

            return new EditDialogResult(true, copyCardRoot);
        }

        private EditDialogResult(bool isCopyCardsRequested, CardViewModel copyCardRoot)
        {
            this._isCopyCardsRequested = isCopyCardsRequested;
            this._copyCardRoot = copyCardRoot;
        }

        /// <summary>
        /// Gets a value indicating whether copy operation is required.
        /// </summary>
        public bool IsCopyCardsRequested { get { return this._isCopyCardsRequested; } }

        /// <summary>
        /// Gets the destination that needs to be copied.
        /// </summary>
        public CardViewModel CopyCardRoot { get { return this._copyCardRoot; } }
    }
}
