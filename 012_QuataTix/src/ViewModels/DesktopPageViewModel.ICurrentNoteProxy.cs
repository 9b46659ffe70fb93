/*
 * Lets other code ask the desktop page to give up its open note, acting only when IsOpened is true
 * and the given ID matches the open session header. Matching close and delete requests await
 * CloseNoteAsync before raising Closed, so listeners see the event only after the note has closed.
 * Desktop card uploads go to the open session, or are marked canceled when no note is open.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Thumbnails;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.UI;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Edit;
using Microsoft.Graphics.Canvas.Brushes;
using Prism.Events;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Provider;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.Desktop;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.ViewModels
{
	/// <summary>
	/// デスクトップページを表す ViewModel を取得します。
	/// </summary>
	public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, SelectNote.ICurrentNoteProxy, Services.Print.IPrintCallback
	{
		/// <summary>
		/// 指定したノートを削除できるようにします。
		/// </summary>
		public async Task AskToDeleteNote( Guid noteId )
		{
			if ( IsOpened && NoteSessionViewModel.Header.LocalNoteId == noteId ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 指定したコースが削除可能であることを通知します。
		/// </summary>
		public async Task AskToDeleteCourse( Guid courseId )
		{
			// Matches on the open note's course, so deleting a course closes its note if that note
			// is open.
			if ( IsOpened && NoteSessionViewModel.Header.LocalCourseId == courseId ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 開いているノートを閉じます。
		/// </summary>
		public async Task AskToCloseNote()
		{
			if ( IsOpened ) {
				await CloseNoteAsync();
				Closed?.Invoke( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// 指定したノートのいずれかが開かれている場合は変更を保存します。
		/// </summary>
		public async Task AskToDeleteCourses( IEnumerable<Guid> noteIds )
		{
			// Unlike the other requests, a match here only saves pending changes and neither
			// closes the note nor raises Closed.
			if ( IsOpened && noteIds.Contains( NoteSessionViewModel.Header.LocalNoteId ) ) {
				await SaveDirtyAsync( false );
			}
		}

		#region Desktop

		private void Submit( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( IsOpened ) {
				try {
					// Each card is cast to CardViewModel, and a card of any other type throws
					// InvalidCastException.
					NoteSessionViewModel.Submit( args.Cards.Select( item => (Cards.CardViewModel)item ) );
				}
				catch {
					// The upload is flagged as canceled and the original exception is rethrown, so
					// the caller gets both signals.
					args.IsCanceled = true;
					throw;
				}
			}
			else
				args.IsCanceled = true;
		}

		private string EstimateMaterialName( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			// First throws when Cards is empty; for cards A and B, the name comes from A.
			var card = (Cards.CardViewModel)args.Cards.First();
			return card.CardName;
		}

		#endregion

		#region Desktop 右クリックメニュー

		#endregion

		#region TutorPage 右クリックメニュー

		#endregion

		#region NotePage 右クリックメニュー

		#endregion
	}
}
