/*
 * Adds cards to the session's hand. One method turns a clip of documents into card view models,
 * and the others each get a single document from a dispenser that the session prepares, then hand
 * it to AddCard. Every method first takes a token from the shared semaphore context and waits on
 * it, so these operations run one at a time. Each one stops early when no session is loaded,
 * returning null or nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Contracts;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Services.Transfer.Breakouts.Produce;
using QuataTix.Logic.ViewModels.Edit;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed partial class NoteSessionViewModel : BindableBase
	{
		/// <inheritdoc />
		public async Task CreateSessionViewAsync(CardClip documents, bool hideAuthor, bool received, string entranceSpot, CancellationToken cancellationToken)
		{
			// Only this wait takes the caller's cancellation token, so cancellation can end the
			// wait as well as the card preparation.
			using (var semaphore = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore, cancellationToken))
			{
				// The session check comes after the lock is taken, so it sees the state left by
				// any operation that held the lock before.
				if (!this.IsSessionLoaded) return;

				this.IsDataLoading = true;

				try
				{
					// Entries whose Prev is null start the series; the rest are reached by walking
					// forward from them.
					var entries = from entry in documents.ReIds() where entry.Prev == null select entry;
					var results = new List<CardViewModel>();
					foreach (var root in entries)
					{
						root.FoldSeries();
						// Entries are handled in series order, so results keeps series order from
						// start to end.
						foreach (var entry in root.EnumerateUntilEndOfSeries())
						{
							await this.PrepareCardFromDocumentAsync(entry, cancellationToken);
							// The author is cleared only after preparation has finished on the
							// entry.
							if (hideAuthor) entry.Author = null;

							var viewmodel = this.Data.CreateViewModel(entry);
							results.Add(viewmodel);

							// Received cards suspend viewport adjusting and slide in; other cards
							// fade in. For example, received true gives Slide with suspension on.
							viewmodel.SuspendViewportAdjusting = received;
							viewmodel.EntranceTransition = received ? CardEntranceTransition.Slide : CardEntranceTransition.Fade;
							viewmodel.EntranceSpot = entranceSpot;
						}
					}
					// Cards are indexed and added to the data only after every series has been
					// prepared, so a cancellation or failure partway through leaves both untouched.
					foreach (var result in results) this.Data.AddToIndex(result);
					// Every card is indexed before any card is added to the data.
					foreach (var result in results) this.Data.Add(result);
				}
				finally
				{
					// The loading flag is reset in finally, so it clears even when preparation
					// throws or is cancelled.
					this.IsDataLoading = false;
				}
			}
		}

		#region Cards

		/// <summary>
		/// 描画された<see cref="DrawnCard"/>のカードを手札に加えます。
		/// </summary>
		/// <returns>手札に加えられたカードに対応するビューモデルです。</returns>
		public async Task<CardViewModel> AddDrawnCardAsync(string entranceSpot)
		{
			using (var semaphore = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore))
			{
				if (!this.IsSessionLoaded) return null;

				// The window size is read inside the lock, just before the payout that uses it.
				var windowSize = this._windowInformationService.GetCurrentWindowSize();
				// The dispenser is disposed as soon as the payout finishes, even when AddCard
				// throws.
				using (var dispenser = await this.Session.PrepareDrawnCardAsync())
				{
					// A drawn card gets a white brush; title and text cards pass a background and
					// a foreground.
					var document = await dispenser.PayoutAsync(CardBrushes.GetBrush(Colors.White), windowSize);
					// The last argument is true exactly when no entrance spot was given.
					return this.AddCard(document, entranceSpot, entranceSpot == null);
				}
			}
		}

		/// <summary>
		/// タイトルを手札に加えます。
		/// </summary>
		/// <returns>手札に加えられたカードに対応するビューモデルです。</returns>
		public async Task<CardViewModel> AddTitleAsync(string entranceSpot)
		{
			using (var semaphore = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore))
			{
				if (!this.IsSessionLoaded) return null;

				var windowSize = this._windowInformationService.GetCurrentWindowSize();
				using (var dispenser = await this.Session.PrepareTitleCardAsync())
				{
					// The preset title colours supply both brushes.
					var document = await dispenser.PayoutAsync(CardBrushes.GetBrush(CardPropertyPresets.DefaultTitleBackcolor), CardBrushes.GetBrush(CardPropertyPresets.DefaultTitleForecolor), windowSize);
					return this.AddCard(document, entranceSpot, entranceSpot == null);
				}
			}
		}

		/// <summary>
		/// テキストカードを手札に加えます。
		/// </summary>
		/// <param name="textCardTemplate">テキストカードのテンプレートです。</param>
		/// <returns>手札に加えられたカードに対応するビューモデルです。</returns>
		public async Task<CardViewModel> AddTextCardAsync(TextCardTemplate textCardTemplate, string entranceSpot)
		{
			using (var semaphore = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore))
			{
				if (!this.IsSessionLoaded) return null;

				var windowSize = this._windowInformationService.GetCurrentWindowSize();
				// The dispenser from PrepareTitleCardAsync also serves this text card, with its
				// colours taken from the template.
				using (var dispenser = await this.Session.PrepareTitleCardAsync())
				{
					// The template supplies only the two brushes, while the other overload also
					// sets alignment and font size.
					var document = await dispenser.PayoutAsync(textCardTemplate.Background, textCardTemplate.Foreground, windowSize);
					return this.AddCard(document, entranceSpot, entranceSpot == null);
				}
			}
		}

		/// <summary>
		/// テキストカードを手札に加えます。
		/// </summary>
		/// <param name="horizontalAlignment">テキストカードの文字要素の水平方向のアラインメントです。</param>
		/// <param name="verticalAlignment">テキストカードの文字要素の垂直方向のアラインメントです。</param>
		/// <param name="fontSize">テキストカードの文字要素の字の大きさです。</param>
		/// <returns>手札に加えられたカードに対応するビューモデルです。</returns>
		public async Task<CardViewModel> AddTextCardAsync(SolidColorBrush background, SolidColorBrush foreground, TextAlignment horizontalAlignment, VerticalAlignment verticalAlignment, double fontSize, string entranceSpot)
		{
			using (var semaphore = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore))
			{
				if (!this.IsSessionLoaded) return null;

				var windowSize = this._windowInformationService.GetCurrentWindowSize();
				using (var dispenser = await this.Session.PrepareTitleCardAsync())
				{
					// The alignments and font size go to the dispenser unchanged, together with
					// the window size.
					var document = await dispenser.PayoutAsync(background, foreground, horizontalAlignment, verticalAlignment, fontSize, windowSize);
					return this.AddCard(document, entranceSpot, entranceSpot == null);
				}
			}
		}

		#endregion
	}
}
