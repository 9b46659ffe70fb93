/*
 * Bundles what a document preview dialog is opened with: the source view model, three flags fixed
 * at construction, and settable callbacks for stepping to neighbouring documents and for replacing
 * the previewed one.
 */
using System;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class DocumentPreviewDialogArgs
	{
		public IDocumentPreviewSourceViewModel SourceViewModel { get; set; }

		public DocumentPreviewDialogArgs(IDocumentPreviewSourceViewModel sourceViewModel, bool isFolded, bool isComparing, bool isNameSuppressed)
		{
			this.SourceViewModel = sourceViewModel;
			this.IsFolded = isFolded;
			this.IsComparing = isComparing;
			this.IsNameSuppressed = isNameSuppressed;
		}

		public bool IsFolded { get; }

		public bool IsComparing { get; }

		public bool IsNameSuppressed { get; }

		/// <summary>
		/// The three callbacks stay null unless the caller assigns them after construction.
		/// </summary>
		public Func<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> TryGetPrevDocument { get; set; }

		public Func<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> TryGetNextDocument { get; set; }

		public Action<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> OnReplacePreview { get; set; }
	}
}
