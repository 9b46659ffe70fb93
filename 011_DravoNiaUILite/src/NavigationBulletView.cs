/*
 * Shows a row of bullets, one per item, with the bullet at the current index marked.
 * NavigationBulletView keeps a horizontal StackPanel of NavigationBulletViewItem children.
 * Changing ItemCount adds or removes children and then reapplies CurrentIndex, so each child's
 * IsSelected matches it. Each item combines IsSelected, SelectedForeground and its own Foreground
 * into one ActiveForeground brush, and recomputes it whenever any of the three changes.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Lite
{
	public sealed class NavigationBulletView : Control
	{
		public NavigationBulletView()
		{
			DefaultStyleKey = typeof(NavigationBulletView);

			// The panel is built in code rather than taken from the template, so it exists once
			// the constructor finishes and ItemCount changes can edit its children before any
			// template is applied.
			var itemsPanel = new StackPanel();
			itemsPanel.Orientation = Orientation.Horizontal;
			itemsPanel.HorizontalAlignment = HorizontalAlignment.Left;
			itemsPanel.VerticalAlignment = VerticalAlignment.Top;
			// The bullets are for display only, so hit testing is turned off and the panel and its
			// bullets do not take pointer input.
			itemsPanel.IsHitTestVisible = false;
			ItemsPanel = itemsPanel;
		}

		public StackPanel ItemsPanel { get; private set; }

		#region ItemCountプロパティ

		public static readonly DependencyProperty ItemCountProperty = DependencyProperty.Register(
			nameof(ItemCount), typeof(int), typeof(NavigationBulletView), new PropertyMetadata(0, OnItemCountPropertyChanged));

		static void OnItemCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as NavigationBulletView;
			if (self == null) return;

			self.OnItemCountChanged();
		}

		/// <summary>
		/// Brings the child count to ItemCount by trimming or appending at the end, so the bullets
		/// that remain keep their positions.
		/// </summary>
		void OnItemCountChanged()
		{
			var count = ItemsPanel.Children.Count;
			var itemCount = ItemCount;
			if (count > itemCount)
			{
				// Example: with 5 children and ItemCount 2, i runs from 2 to 4 and removes three
				// children from the end. A negative ItemCount is clamped to 0, which clears every
				// child.
				for (var i = Math.Max(itemCount, 0); i < count; i++)
				{
					ItemsPanel.Children.RemoveAt(ItemsPanel.Children.Count - 1);
				}
			}
			else if(count < ItemCount)
			{
				// Example: with 2 children and ItemCount 4, two new unselected items are appended.
				for (var i = count; i < itemCount; i++)
				{
					var itemView = new NavigationBulletViewItem();
					ItemsPanel.Children.Add(itemView);
				}
			}
			// Runs after every count change so new bullets pick up the selection. For example,
			// CurrentIndex 3 takes effect once a fourth bullet exists.
			OnCurrentIndexChanged();
		}

		public int ItemCount
		{
			get { return (int)GetValue(ItemCountProperty); }
			set { SetValue(ItemCountProperty, value); }
		}

		#endregion

		#region CurrentIndexプロパティ

		public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
			nameof(CurrentIndex), typeof(int), typeof(NavigationBulletView), new PropertyMetadata(0, OnCurrentIndexPropertyChanged));

		static void OnCurrentIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as NavigationBulletView;
			if (self == null) return;

			self.OnCurrentIndexChanged();
		}

		/// <summary>
		/// Selects only the child at CurrentIndex and clears all the others. An index outside
		/// 0..Count-1, such as -1, leaves no bullet selected. Children that are not
		/// NavigationBulletViewItem are skipped.
		/// </summary>
		void OnCurrentIndexChanged()
		{
			var currentIndex = CurrentIndex;
			for (int i = 0; i < ItemsPanel.Children.Count; i++)
			{
				var item = ItemsPanel.Children[i] as NavigationBulletViewItem;
				if (item != null)
				{
					item.IsSelected = (currentIndex == i);
				}
			}
		}

		public int CurrentIndex
		{
			get { return (int)GetValue(CurrentIndexProperty); }
			set { SetValue(CurrentIndexProperty, value); }
		}

		#endregion
	}

	public sealed class NavigationBulletViewItem : Control
	{
		public NavigationBulletViewItem()
		{
			DefaultStyleKey = typeof(NavigationBulletViewItem);

			// The reference is bound to this control's own Foreground below. Its PropertyChanged
			// event is the only path in this class that recomputes ActiveForeground when
			// Foreground changes.
			_foregroundReference = new DependencyPropertyReference<Brush>();
			_foregroundReference.PropertyChanged += _foregroundReference_PropertyChanged;

			// Gives ActiveForeground an initial value before the binding is made. The handler is
			// already attached, so any change the subscription reports is handled too.
			UpdateActiveForeground();
			_foregroundReference.Subscribe(new Binding
			{
				Source = this,
				Path = new PropertyPath(nameof(Foreground))
			});
		}

		private readonly DependencyPropertyReference<Brush> _foregroundReference;


		#region IsSelectedプロパティ

		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			nameof(IsSelected), typeof(bool), typeof(NavigationBulletViewItem), new PropertyMetadata(false, OnSelectedPropertyChanged));

		static void OnSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as NavigationBulletViewItem;
			if (self == null) return;

			self.UpdateActiveForeground();
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		#endregion

		#region SelectedForegroundプロパティ

		public static readonly DependencyProperty SelectedForegroundProperty = DependencyProperty.Register(
			nameof(SelectedForeground), typeof(Brush), typeof(NavigationBulletViewItem), new PropertyMetadata(null, OnSelectedForegroundPropertyChanged));

		static void OnSelectedForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as NavigationBulletViewItem;
			if (self == null) return;

			self.UpdateActiveForeground();
		}

		public Brush SelectedForeground
		{
			get { return (Brush)GetValue(SelectedForegroundProperty); }
			set { SetValue(SelectedForegroundProperty, value); }
		}

		#endregion

		#region ActiveForegroundプロパティ

		public static readonly DependencyProperty ActiveForegroundProperty = DependencyProperty.Register(
			nameof(ActiveForeground), typeof(Brush), typeof(NavigationBulletViewItem), new PropertyMetadata(null));

		public Brush ActiveForeground
		{
			get { return (Brush)GetValue(ActiveForegroundProperty); }
			// Only UpdateActiveForeground assigns this within the class, and outside code sees a
			// read-only property.
			private set { SetValue(ActiveForegroundProperty, value); }
		}

		#endregion

		void _foregroundReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateActiveForeground();
		}

		void UpdateActiveForeground()
		{
			// A selected item uses SelectedForeground even while it is null, which is its default.
			// An unselected item uses Foreground.
			ActiveForeground = (IsSelected ? SelectedForeground : Foreground);
		}
	}
}
