/*
 * Code-behind for a dialog user control that relays two padding values and checkbox selection.
 * Each padding dependency property has a change callback that drops changes smaller than 1e-10 and
 * copies the new value into the Value of a matching proxy, BottomPaddingProxy or
 * BottomPaddingForPlayerProxy. Checkbox handlers hand the checked or unchecked tile's data item to
 * the dialog's DataContext when that context implements IItemSelectionCallback.
 */
using DravoNia.UI.Lite;
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// ユーザー コントロールの項目テンプレートについては、http://go.microsoft.com/fwlink/?LinkID=234236 を参照してください

namespace QuataTix.Views.Controls
{
	public sealed partial class SubmissionPreviewDialog : UserControl
	{
		public double BottomPadding
		{
			get { return (double)GetValue(BottomPaddingProperty); }
			set { SetValue(BottomPaddingProperty, value); }
		}

		public static readonly DependencyProperty BottomPaddingProperty = DependencyProperty.Register(
		nameof(BottomPadding), typeof(double), typeof(SubmissionPreviewDialog),
		new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged));

		/// <summary>
		/// The null checks guard the unboxing casts. Changes within 1e-10 count as equal and are
		/// not relayed: 48 to 56 reaches the proxy, 48 to 48.00000000001 does not. The registered
		/// default 0.0 triggers no callback, so the proxy keeps its own starting value until the
		/// first real change.
		/// </summary>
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
				if (Math.Abs(newValue - oldValue) < 1e-10)
				{
					return;
				}
			}
			(d as SubmissionPreviewDialog)?.OnBottomPaddingChanged();
		}

		private void OnBottomPaddingChanged()
		{
			BottomPaddingProxy.Value = BottomPadding;
		}

		public double BottomPaddingForPlayer
		{
			get { return (double)GetValue(BottomPaddingForPlayerProperty); }
			set { SetValue(BottomPaddingForPlayerProperty, value); }
		}

		public static readonly DependencyProperty BottomPaddingForPlayerProperty = DependencyProperty.Register(
		nameof(BottomPaddingForPlayer), typeof(double), typeof(SubmissionPreviewDialog),
		new PropertyMetadata(0.0, OnBottomPaddingForPlayerPropertyChanged));

		/// <summary>
		/// Same filter as the BottomPadding callback, feeding BottomPaddingForPlayerProxy instead.
		/// </summary>
		private static void OnBottomPaddingForPlayerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}
			var newValue = (double)e.NewValue;

			if (e.OldValue != null)
			{
				var oldValue = (double)e.OldValue;
				if (Math.Abs(newValue - oldValue) < 1e-10)
				{
					return;
				}
			}
			(d as SubmissionPreviewDialog)?.OnBottomPaddingForPlayerChanged();
		}

		private void OnBottomPaddingForPlayerChanged()
		{
			BottomPaddingForPlayerProxy.Value = BottomPaddingForPlayer;
		}

		public SubmissionPreviewDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// A tile checked or unchecked while comparing is readied reports its submission to the dialog's
		/// selection, which ignores a report that changes nothing (as when All or Cancel set the tiles).
		/// </summary>
		private void SelectionCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			(DataContext as IItemSelectionCallback)?.OnItemSelected((sender as FrameworkElement)?.DataContext);
		}

		/// <summary>
		/// Counterpart of the Checked handler: passes the tile's DataContext to OnItemDeselected,
		/// or null when the sender is not a FrameworkElement; nothing happens if the dialog's
		/// DataContext lacks the callback interface.
		/// </summary>
		private void SelectionCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			(DataContext as IItemSelectionCallback)?.OnItemDeselected((sender as FrameworkElement)?.DataContext);
		}
	}
}
