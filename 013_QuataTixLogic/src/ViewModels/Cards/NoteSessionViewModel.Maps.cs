/*
 * Creates map items for the loaded session: one method adds a map card sized to the current
 * window, and the other captures the shown map into three temporary PNG files and turns them into
 * map content. The card path runs under the session semaphore and returns null when no session is
 * loaded. The content path writes and flushes the three images, closes the streams, then pays out,
 * commits and disposes the prepared content.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Views;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed partial class NoteSessionViewModel
	{
		/// <summary>
		/// 地図カードを生成します。
		/// </summary>
		public async Task<CardViewModel> CaptureMapCardAsync(IMapView mapView, CancellationToken cancellationToken, string entranceSpot = null)
		{
			// Both usings release the semaphore on every exit, including the early null return.
			using (var token = _semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
			{
				if (!this.IsSessionLoaded) return null;

				var windowSize = _windowInformationService.GetCurrentWindowSize();

				using (var payout = await this.Session.PrepareMapCardAsync())
				{
					var cardItem = await payout.PayoutAsync(windowSize);
					// Focus follows entranceSpot: null gives setAsFocus true, while any spot
					// string such as "a" gives false.
					var newMapCard = AddCard(cardItem, entranceSpot: entranceSpot, setAsFocus: (entranceSpot == null) ? true : false);
					return newMapCard;
				}
			}
		}

		/// <summary>
		/// 現在表示している地図を取り込んで地図シートを生成します。
		/// </summary>
		public async Task<MapContent> CaptureMapContentAsync(IMapView mapView, CancellationToken cancellationToken)
		{
			// Read before any await, so the layout matches the view at the moment of the call.
			var layout = mapView.GetCurrentLayout();
			var disposables = new AsyncDisposables();
			try
			{
				Exception error = null;
				MapContent finalContent = null;
				// Each temporary file is registered with disposables, which are disposed in the
				// outer finally.
				var graphicStreamFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
				var sceneryStreamFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
				var cameraStreamFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));

				using (var graphicStream = await graphicStreamFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
				using (var sceneryStream = await sceneryStreamFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
				using (var cameraStream = await cameraStreamFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
				{
					await mapView.CaptureMapAsync(
						graphicStream, BitmapEncoder.PngEncoderId,
						sceneryStream, BitmapEncoder.PngEncoderId,
						cameraStream, BitmapEncoder.PngEncoderId,
						cancellationToken);

					// The flushes finish and the streams close before the files are passed to
					// PayoutAsync.
					await Task.WhenAll
						(
							graphicStream.FlushAsync().AsTask(cancellationToken),
							sceneryStream.FlushAsync().AsTask(cancellationToken),
							cameraStream.FlushAsync().AsTask(cancellationToken)
						);
				}

				var payout = await this.Session.PrepareMapContentAsync();
				{
					MapContent newMapContent;
					try
					{
						newMapContent = await payout.PayoutAsync(layout, graphicStreamFile.Ref, sceneryStreamFile.Ref, cameraStreamFile.Ref, cancellationToken);

						await payout.CommitAsync();
						// Reached only after CommitAsync succeeds; if payout or commit throws, the
						// files stay registered.
						graphicStreamFile.Detach();
						sceneryStreamFile.Detach();
						cameraStreamFile.Detach();

						finalContent = newMapContent;
					}
					catch (Exception ex) { error = ex; }
					finally
					{
						await payout.DisposeAsync();
					}
					// Rethrown after DisposeAsync has run, keeping the original stack trace.
					if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
				}

				return finalContent;
			}
			finally
			{
				await disposables.DisposeAsync();
			}
		}
	}
}
