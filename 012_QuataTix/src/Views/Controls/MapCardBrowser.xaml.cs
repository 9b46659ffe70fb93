/*
 * Hosts a map view with a location search box, a copy button and a finish button. Each text change
 * starts a 500 ms timer. Its tick runs QueryLocationsAsync through the async loader, and that
 * method fills the observable collection shown in the result popup. Clicking a result closes the
 * popup and moves the map to it. Copy and finish run view-model commands against the map and share
 * the IsProcessing flag. After a successful copy, a snapshot of the map slides out of view.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Edit;

namespace QuataTix.Views.Controls
{
	public sealed partial class MapCardBrowser : UserControl
	{
		private readonly AsyncLoader _asyncLoader;
		private readonly DispatcherTimer _queryDelayTimer;
		/// <summary>
		/// Bound to the popup list through QueryResultViewSource, so adding to or clearing it
		/// updates the list directly.
		/// </summary>
		private readonly ObservableCollection<QueryLocationResult> _queryResults;
		private readonly ScaleTranslationCoordinator _scaleTranslationCoordinator;

		/// <summary>
		/// The search runs a moment after the last keystroke, its results fill the popup list, and
		/// a click on a result takes the map there.
		/// </summary>
		public MapCardBrowser()
		{
			InitializeComponent();
			_queryResults = new ObservableCollection<QueryLocationResult>();
			QueryResultViewSource.Source = _queryResults;
			_asyncLoader = new AsyncLoader(QueryLocationsAsync);
			_queryDelayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
			_queryDelayTimer.Tick += _queryDelayTimer_Tick;
			_scaleTranslationCoordinator = new ScaleTranslationCoordinator();
			_scaleTranslationCoordinator.SetTarget(CopyTransform);
			_scaleTranslationCoordinator.Completed += _scaleTranslationCoordinator_Completed;
			// List item clicks reach GoToQueryResult through this command rather than through a
			// click event handler.
			QueryResultListView.ItemClickCommand = UnsafeCommandFactory.FromSyncHandler<CompatListViewItem>(new ProcessState(), GoToQueryResult);
		}

		public double BottomPadding
		{
			get { return (double)GetValue(BottomPaddingProperty); }
			set { SetValue(BottomPaddingProperty, value); }
		}

		private IMapCardBrowserDialogViewModel ViewModel
		{
			get { return DataContext as IMapCardBrowserDialogViewModel; }
		}

		public static readonly DependencyProperty BottomPaddingProperty = DependencyProperty.Register(
			"BottomPadding",
			typeof(double),
			typeof(MapCardBrowser),
			new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged));

		private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}
			var newValue = (double)e.NewValue;
			if (e.OldValue != null)
			{
				var oldValue = (double)e.OldValue;
				// A change smaller than the tolerance, such as 12.0 to 12.0, is not forwarded to
				// MapView.
				if (Math.Abs(newValue - oldValue) < 1e-10)
				{
					return;
				}
			}
			var mapView = d as MapCardBrowser;
			mapView?.BottomPaddingChanged();
		}

		private void BottomPaddingChanged()
		{
			MapView.BottomPadding = BottomPadding;
		}

		/// <summary>
		/// Clears the old results and opens the popup before awaiting, so entries from the previous
		/// search never sit beside the new query's results.
		/// </summary>
		private async Task QueryLocationsAsync(CancellationToken cancelToken)
		{
			IsQueryResultEmpty.Value = false;
			_queryResults.Clear();
			ShowResultPopup();
			var results = await MapView.QueryLocationAsync(QueryTextBox.Text, cancelToken);
			// Stops the method here if the query was cancelled while awaiting, so its results are
			// not added to the list.
			cancelToken.ThrowIfCancellationRequested();
			// An error is shown the same way as a query that found nothing.
			if (results.HasError)
			{
				IsQueryResultEmpty.Value = true;
				return;
			}
			foreach (var result in results.Results)
			{
				_queryResults.Add(result);
			}
			IsQueryResultEmpty.Value = _queryResults.Count == 0;
		}

		private void _scaleTranslationCoordinator_Completed(object sender, object e)
		{
			CopyImage.Source = null;
			CopyImage.Visibility = Visibility.Collapsed;
		}

		private void _queryDelayTimer_Tick(object sender, object e)
		{
			_queryDelayTimer.Stop();
			// If focus left the box before the delay ran out, no query is made.
			if (QueryTextBox.FocusState == FocusState.Unfocused)
			{
				return;
			}
			// Unload runs before every Load. Empty text closes the popup instead of searching.
			_asyncLoader.Unload();
			if (!string.IsNullOrEmpty(QueryTextBox.Text))
			{
				_asyncLoader.Load();
				return;
			}
			HideResultPopup();
		}

		private void GoToQueryResult(CompatListViewItem arg)
		{
			HideResultPopup();
			// A clicked item whose content is not a QueryLocationResult only closes the popup.
			var queryResult = arg.Content as QueryLocationResult;
			if (queryResult == null)
			{
				return;
			}
			MapView.GoToQueryLocationResult(queryResult);
		}

		#region Private methods

		private async void CopyButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Both buttons check this flag, so a click while either command is running is ignored.
			if (IsProcessing.Value)
			{
				return;
			}
			IsProcessing.Value = true;
			try
			{
				var parameter = new MapViewCommandParameter(MapView);
				await ViewModel.CopyCommand.ExecuteAsync(parameter);
				// The snapshot and slide happen only if the command reported success.
				if (!parameter.IsSucceeded)
				{
					return;
				}
				// The map is captured into CopyImage, and that overlay moves from x = 0 to x =
				// -ActualWidth. For a 400-wide map it ends at -400, fully off to the left, and the
				// Completed handler then clears it.
				var capture = new RenderTargetBitmap();
				await capture.RenderAsync(MapView);
				CopyImage.Source = capture;
				CopyImage.Visibility = Visibility.Visible;
				_scaleTranslationCoordinator.Transfrom = new ScaleTranslation(1, 1, new Point(0, 0));
				_scaleTranslationCoordinator.Navigate(new ScaleTranslation(1, 1, new Point(-MapView.ActualWidth, 0)));
			}
			finally
			{
				// Reset in finally so an exception from the command does not leave both buttons
				// blocked.
				IsProcessing.Value = false;
			}
		}

		private async void FinishButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (IsProcessing.Value)
			{
				return;
			}
			IsProcessing.Value = true;
			try
			{
				var parameter = new MapViewCommandParameter(MapView);
				await ViewModel.SubmitCommand.ExecuteAsync(parameter);
			}
			finally
			{
				IsProcessing.Value = false;
			}
		}
		#endregion

		#region QueryTextBox

		private void QueryTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			_queryDelayTimer.Start();
		}

		private void QueryTextBox_OnGotFocus(object sender, RoutedEventArgs e)
		{
			if (!string.IsNullOrEmpty(QueryTextBox.Text))
			{
				ShowResultPopup();
			}
		}

		private void ShowResultPopup()
		{
			// The point (0, ActualHeight) is the text box's bottom-left corner. For a box 32 high,
			// the popup opens directly under it.
			var localPoint = QueryTextBox
				.TransformToVisual(this)
				.TransformPoint(new Point(0, QueryTextBox.ActualHeight));
			ResultPopup.HorizontalOffset = localPoint.X;
			ResultPopup.VerticalOffset = localPoint.Y;
			ResultPopup.IsOpen = true;
			ResultPopupBackground.Visibility = Visibility.Visible;
		}

		private void HideResultPopup()
		{
			ResultPopup.IsOpen = false;
			ResultPopupBackground.Visibility = Visibility.Collapsed;
			// Stopping the timer keeps a pending tick from reopening the popup with a new search.
			_queryDelayTimer.Stop();
		}

		private void ResultPopupBackground_OnPointerPressed(object sender, PointerRoutedEventArgs e)
		{
			HideResultPopup();
			// Moves focus off the query box, so a later tap into it raises GotFocus again.
			Focus(FocusState.Programmatic);
		}
		#endregion
	}
}
