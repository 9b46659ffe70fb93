/*
 * Code-behind for the card editing control. The constructor copies view model commands and
 * settings into XAML proxy resources and binds helper objects that compute tool heights and
 * visibility flags from the view and its DataContext. Two padding dependency properties are
 * forwarded to a panel and a proxy. Between Loaded and Unloaded the view listens to the on-screen
 * keyboard, collapsing the slideshow and padding the player while typing, and to window key
 * presses, stepping through cards with Left and Right. Loaded and Unloaded pair their
 * subscriptions, and _isLoaded keeps a repeated Loaded from subscribing twice.
 */
using System;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Converters;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
	/// <summary>
	/// QuataTix レッスン受講画面とライブのデータ編集時に使用する UserControl です。
	/// </summary>
	public sealed partial class EditView
	{
		/// <summary>
		/// スライドショーヘッダーの下部のパディングを表すプロパティの依存関係プロパティ識別子です。
		/// </summary>
		public static readonly DependencyProperty BottomPaddingProperty = DependencyProperty.Register(
			nameof(BottomPadding), typeof (double), typeof (EditView), new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged));

		/// <summary>
		/// 地図スライドショーヘッダーの下部のパディングを表すプロパティの依存関係プロパティ識別子です。
		/// </summary>
		public static readonly DependencyProperty BottomPaddingForMapProperty = DependencyProperty.Register(
			nameof(BottomPaddingForMap), typeof(double), typeof(EditView), new PropertyMetadata(0.0, OnBottomPaddingForMapPropertyChanged));

		/// <summary>
		/// Taken once in the constructor so that Loaded and Unloaded add and remove handlers on the
		/// same instance; may be null, and every use checks for that.
		/// </summary>
		private InputPane _inputPane;
		/// <summary>
		/// True between Loaded and Unloaded while the keyboard handlers are attached; Unloaded
		/// resets it so a later Loaded subscribes again.
		/// </summary>
		private bool _isLoaded;

		/// <summary>
		/// QuataTix.Views.Controls.EditView の新しいインスタンスを初期化します。
		/// </summary>
		public EditView()
		{
			this.InitializeComponent();
			_inputPane = InputPane.GetForCurrentView();
			// The cards' template reads the pen settings through these resources, which the DataContext does not reach,
			// and so the card's tap (show or hide the controls), title tap (edit the title) and pinch-out (leave) commands.
			this.DataContextChanged += (sender, args) =>
			{
				// When the DataContext is cleared or is not an IEditDialogViewModel, the
				// null-conditional gives null, so the proxies drop the previous view model's
				// settings and commands.
				this.DrawingSettingsProxy.DrawingSettings = this.ViewModel?.DrawingSettings;
				this.ToggleVisibleControlCommandProxy.Command = this.ViewModel?.ToggleVisibleControlCommand;
				this.BeginEditTitleCommandProxy.Command = this.ViewModel?.BeginEditTitleCommand;
				this.GoBackForPinchOutCommandProxy.Command = this.ViewModel?.GoBackForPinchOutCommad;
			};
			// The cards' laser pointer follows the dialog's trajectory pointer switch, which changes while the view shows.
			BindingOperations.SetBinding(this.IsTrajectoryPointerEnabled, BooleanProxy.ValueProperty,
				new Binding { Source = this, Path = new PropertyPath("DataContext.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled") });
			// The player bar sits above the bottom tools while they show and above the course tools beside them;
			// the share button and the course tools show to a teacher in a course, sharing where the server supports it.
			Feed(this.BottomToolHeight, DoubleSum.Value1Property, this.BottomToolPanel, "EnsureHeight");
			// Bound with the view itself as source, this path follows DataContext changes, so the
			// bottom tools' height counts only while the controls are visible.
			Feed(this.BottomToolHeight, DoubleSum.IsValue1EnabledProperty, this, "DataContext.IsVisibleControl.Value");
			Feed(this.BottomToolHeightMax, DoubleMax.Value2Property, this.CourseManagementToolResevePanel, "EnsureHeight");
			// TestRole turns CurrentRole into a boolean that is true only when it equals
			// Role.Teacher, and BooleanAnd combines that with InCourse.
			Feed(this.IsTeacherInCourse, BooleanAnd.Value1Property, this, "DataContext.CurrentRole", new TestRole { Expected = Role.Teacher });
			Feed(this.IsTeacherInCourse, BooleanAnd.Value2Property, this, "DataContext.InCourse");
			Feed(this.CanScreenSharing, BooleanAnd.Value2Property, this, "DataContext.ServerCapabilities.IsScreenSharingSupported");
			// The arrow keys move between the cards only while the dialog is open and no command of it runs.
			Feed(this.IsControlEnabled, BooleanAnd.Value1Property, this, "DataContext.IsEnabled");
			// Inverted so that IsControlEnabled becomes false while the view model is processing,
			// which CoreWindow_KeyDown checks first.
			Feed(this.IsControlEnabled, BooleanAnd.Value2Property, this, "DataContext.ProcessState.IsProcessing", new BooleanInverter());
			// The annotation layer's switch shows with the controls, on a card that has annotations.
			Feed(this.IsVisibleAnnotationLayerCheckButton, BooleanAnd.Value1Property, this, "DataContext.IsVisibleControl.Value");
			Feed(this.IsVisibleAnnotationLayerCheckButton, BooleanAnd.Value2Property, this, "DataContext.SelectedCard.HasAnnotationDrawnGadget");
		}

		/// <summary>
		/// Each binding names its source explicitly, so it does not depend on the target's own
		/// DataContext; the optional converter adapts the value, as TestRole and BooleanInverter do
		/// above.
		/// </summary>
		private static void Feed(DependencyObject target, DependencyProperty property, object source, string path, IValueConverter converter = null)
		{
			BindingOperations.SetBinding(target, property, new Binding { Source = source, Path = new PropertyPath(path), Converter = converter });
		}

		/// <summary>
		/// スライドショーヘッダーのバーを除くスライドショー下部の余白値を設定または取得します。
		/// </summary>
		/// <returns>
		/// ビューのバーを除く下部の余白値を示す倍精度浮動小数点型です。
		/// 既定値は 0.0 です。
		/// </returns>
		public double BottomPadding
		{
			get { return (double) this.GetValue(BottomPaddingProperty); }
			set { this.SetValue(BottomPaddingProperty, value); }
		}

		/// <summary>
		/// 地図スライドショーヘッダーの下部のパディング等を加味した余白値を設定または取得します。
		/// </summary>
		/// <returns>
		/// ビューヘッダーの下部のパディング等を加味した余白値を示す倍精度浮動小数点型です。
		/// 既定値は 0.0 です。
		/// </returns>
		public double BottomPaddingForMap
		{
			get { return (double)this.GetValue(BottomPaddingForMapProperty); }
			set { this.SetValue(BottomPaddingForMapProperty, value); }
		}

		/// <summary>
		/// Null when there is no DataContext or it is another type, so every caller uses
		/// null-conditional access or checks for null.
		/// </summary>
		private QuataTix.ViewModels.Edit.IEditDialogViewModel ViewModel
		{
			get { return this.DataContext as QuataTix.ViewModels.Edit.IEditDialogViewModel; }
		}

		private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Returns when there is no new value; otherwise the new value is compared with the old
			// one within 1e-10, so a change from 48.0 to 48.0 stops here, while 48.0 to 56.0
			// reaches OnBottomPaddingChanged.
			if (e.NewValue == null)
			{
				return;
			}

			var value = (double) e.NewValue;

			if (e.OldValue != null)
			{
				var oldValue = (double) e.OldValue;

				if (Math.Abs(value - oldValue) < 1e-10)
				{
					return;
				}
			}

			(d as EditView)?.OnBottomPaddingChanged();
		}

		private void OnBottomPaddingChanged()
		{
			// The padding becomes the slide length of the course tools panel, whose EnsureHeight
			// feeds BottomToolHeightMax in the constructor.
			this.CourseManagementToolResevePanel.SlideLength = this.BottomPadding;
		}

		private static void OnBottomPaddingForMapPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Same null and 1e-10 tolerance checks as for BottomPadding, ending in the map proxy
			// update.
			if (e.NewValue == null)
			{
				return;
			}

			var value = (double)e.NewValue;

			if (e.OldValue != null)
			{
				var oldValue = (double)e.OldValue;

				if (Math.Abs(value - oldValue) < 1e-10)
				{
					return;
				}
			}

			(d as EditView)?.OnBottomPaddingForMapChanged();
		}

		private void OnBottomPaddingForMapChanged()
		{
			// The map padding reaches the XAML through this proxy resource.
			this.BottomPaddingForMapProxy.Value = this.BottomPaddingForMap;
		}

		private void EditView_Loaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded)
			{
				return;
			}

			_isLoaded = true;

			if (_inputPane != null)
			{
				_inputPane.Showing += this._inputPane_Showing;
				_inputPane.Hiding += this._inputPane_Hiding;
			}

			// CoreWindow KeyDown receives key presses for the whole window, not just the focused
			// element, which is why CoreWindow_KeyDown checks so many states before acting.
			Window.Current.CoreWindow.KeyDown += CoreWindow_KeyDown;
		}

		private void EditView_Unloaded(object sender, RoutedEventArgs e)
		{
			// The dialog panel makes a new view each time and clears the old one's DataContext, so the old
			// view lets go of the keyboard events here, and a later Loaded subscribes again.
			_isLoaded = false;

			if (_inputPane != null)
			{
				_inputPane.Showing -= this._inputPane_Showing;
				_inputPane.Hiding -= this._inputPane_Hiding;
			}

			Window.Current.CoreWindow.KeyDown -= CoreWindow_KeyDown;
		}

		private void _inputPane_Hiding(InputPane sender, InputPaneVisibilityEventArgs args)
		{
			// Acts only if Showing switched into text input mode; it then shows the slideshow
			// again and removes the keyboard padding.
			if (!this.IsTextInputing.Value)
			{
				return;
			}

			this.SlideshowControl.Visibility = Visibility.Visible;
			this.PlayerBottomPadding.Value2 = 0;
			this.IsTextInputing.Value = false;
		}

		private void _inputPane_Showing(InputPane sender, InputPaneVisibilityEventArgs args)
		{
			// Skips when a sub-dialog is processing or another handler already claimed the focused
			// element. Setting EnsuredFocusedElementInView tells the system the app handles
			// keeping the focused element visible, so the system does not shift the window itself.
			if (this.ViewModel?.SubDialogState.IsProcessing == true || args.EnsuredFocusedElementInView)
			{
				return;
			}

			args.EnsuredFocusedElementInView = true;
			this.SlideshowControl.Visibility = Visibility.Collapsed;
			// The player's bottom padding takes the keyboard's height so the player stays above
			// it.
			this.PlayerBottomPadding.Value2 = InputPaneUtils.GetInputPaneHeight(args);
			this.IsTextInputing.Value = true;
		}

		private void DrawingSelectPenButton_OnClick(object sender, RoutedEventArgs e)
		{
			// The pen button opens its attached flyout only when the view model asks for the
			// palette; otherwise the click does nothing here.
			if (this.ViewModel?.ShouldDrawPaletteShowing == true)
			{
				FlyoutBase.ShowAttachedFlyout((FrameworkElement) sender);
			}
		}

		private void BackgroundFlyout_OnClosed(object sender, object e)
		{
			// Closing the background flyout applies the selected card's pending changes.
			this.ViewModel?.SelectedCard?.ApplyChanged();
		}

		private void OnHideAddFlyout(object sender, RoutedEventArgs e)
		{
			this.AddFlyout.Hide();
		}

		private void OnHideMoreFlyout(object sender, RoutedEventArgs e)
		{
			this.MoreFlyout.Hide();
		}

		private void MoreFlyout_OnOpening(object sender, object e)
		{
			// Each opening starts the More wizard at its first page, and the export button moves
			// it to page index 1.
			this.MoreWizardView.JumpAt(0);
		}

		private void OnHideEditTextAddFlyout(object sender, RoutedEventArgs e)
		{
			this.EditTextAddFlyout.Hide();
		}

		private void OnHideEditDrawnAddFlyout(object sender, RoutedEventArgs e)
		{
			this.EditDrawnAddFlyout.Hide();
		}

		private void ExportButton_OnClick(object sender, RoutedEventArgs e)
		{
			this.MoreWizardView.SelectedIndex = 1;
		}

		private void DurationFlyout_OnOpening(object sender, object e)
		{
			// Does nothing unless the flyout's content is a ListBox.
			var selectCardFlyout = (sender as LiteFlyout)?.Content as ListBox;

			if (selectCardFlyout == null)
			{
				return;
			}

			this.EnsureVisibleSelectedDurationItem(selectCardFlyout);
		}

		private void DurationListBox_OnLoaded(object sender, RoutedEventArgs e)
		{
			var selectCardFlyout = sender as ListBox;

			if (selectCardFlyout == null)
			{
				return;
			}

			this.EnsureVisibleSelectedDurationItem(selectCardFlyout);
		}

		private void EnsureVisibleSelectedDurationItem(ListBox listBox)
		{
			if (listBox?.SelectedItem == null)
			{
				return;
			}

			// Called both when the flyout opens and when the list loads, so the selected duration
			// scrolls into view in either case.
			listBox.ScrollIntoView(listBox.SelectedItem);
		}

		private void CoreWindow_KeyDown(CoreWindow sender, KeyEventArgs e)
		{
			// False while the dialog is disabled or the view model is processing.
			if (!this.IsControlEnabled.Result)
			{
				return;
			}

			var viewModel = this.ViewModel;

			if (viewModel == null)
			{
				return;
			}

			ScreenReceiverState screenReceiverState = viewModel.ScreenSharingSyncState.ReceiverState;

			// Arrow keys are ignored while this view observes or receives a shared screen.
			if (screenReceiverState.Behavior == ScreenReceiverBehavior.AsObserverInFullscreen ||
				screenReceiverState.Behavior == ScreenReceiverBehavior.AsReceiverInComparison ||
				screenReceiverState.Behavior == ScreenReceiverBehavior.AsReceiverInFullscreen)
			{
				return;
			}

			// An open web or map browser dialog, an export in progress or a starting screen share
			// also blocks card navigation.
			if (viewModel.WebCardBrowserDialogViewModel.IsEnabled ||
				viewModel.MapCardBrowserDialogViewModel.IsEnabled ||
				viewModel.ExportProgressDialog != null ||
				viewModel.ScreenSharingStartingDialog != null)
			{
				return;
			}

			var card = viewModel.SelectedCard;

			// Without a selected card, or while its title is being edited, the arrows are left to
			// the text box.
			if (card == null || card.IsTitleEditing)
			{
				return;
			}

			var cardSeriesView = viewModel.CardSeriesView;

			if (cardSeriesView == null)
			{
				return;
			}

			if (e.VirtualKey == Windows.System.VirtualKey.Left)
			{
				// Bounds keep the position in range; with five cards, Left does nothing at
				// position 0 and Right does nothing at position 4. Handled is set only when a move
				// happens, so other keys pass on.
				if (cardSeriesView.CurrentPosition <= 0)
				{
					return;
				}

				cardSeriesView.MoveCurrentToPrevious();
				e.Handled = true;
			}
			else if (e.VirtualKey == Windows.System.VirtualKey.Right)
			{
				if (cardSeriesView.CurrentPosition >= cardSeriesView.Count - 1)
				{
					return;
				}

				cardSeriesView.MoveCurrentToNext();
				e.Handled = true;
			}
		}
	}
}
