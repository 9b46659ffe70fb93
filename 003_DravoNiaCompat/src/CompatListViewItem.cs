/*
 * Provides a list item container that is attached to one data item at a time. OnBound binds its
 * selection, drill-down, check, header and open flags to whichever item interfaces the data
 * implements, binds its delete text and margins to the parent list, and OnUnbound tears all of
 * that down. The mode from SetViewMode, the item's per-mode enabled check and the selection state
 * are combined in ApplyViewModeStates into IsEnabled and five visual state pairs. That only runs
 * once bound, and the visual states also wait for OnApplyTemplate. A small extension class
 * combines capability flags and tests them against a selection mode.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using DravoNia.UI;

namespace DravoNia.Compat
{
	public class CompatListViewItem : ListViewItem
	{
		/// <summary>
		/// True only between a successful OnBound and the next OnUnbound; ApplyViewModeStates does
		/// nothing while it is false.
		/// </summary>
		private bool _isBound = false;
		/// <summary>
		/// The item currently bound, compared by reference in OnBound and OnUnbound; null when
		/// unbound.
		/// </summary>
		private object _item = null;

		public Thickness CommandStyleMargin
		{
			get { return (Thickness)GetValue(CommandStyleMarginProperty); }
			set { SetValue(CommandStyleMarginProperty, value); }
		}

		public Thickness ChoiceStyleMargin
		{
			get { return (Thickness)GetValue(ChoiceStyleMarginProperty); }
			set { SetValue(ChoiceStyleMarginProperty, value); }
		}

		public string DeleteButtonText
		{
			get { return (string)GetValue(DeleteButtonTextProperty); }
			set { SetValue(DeleteButtonTextProperty, value); }
		}

		public bool IsItemChecked
		{
			get { return (bool)GetValue(IsItemCheckedProperty); }
			set { SetValue(IsItemCheckedProperty, value); }
		}

		public bool IsDrillDown
		{
			get { return (bool)GetValue(IsDrillDownProperty); }
			set { SetValue(IsDrillDownProperty, value); }
		}

		public bool HasHeader
		{
			get { return (bool)GetValue(HasHeaderProperty); }
			set { SetValue(HasHeaderProperty, value); }
		}

		public string HeaderText
		{
			get { return (string)GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}

		public bool IsOpened
		{
			get { return (bool)GetValue(IsOpenedProperty); }
			set { SetValue(IsOpenedProperty, value); }
		}

		/// <summary>
		/// Tracked by the Loaded and Unloaded handlers so that visual state changes animate only
		/// while the item is in the live tree.
		/// </summary>
		private bool IsLoaded { get; set; }

		/// <summary>
		/// Set once OnApplyTemplate runs; before that, ApplyViewModeStates updates IsEnabled but
		/// skips the template's visual states.
		/// </summary>
		private bool IsTemplateAvailable { get; set; }

		/// <summary>
		/// The mode last passed to SetViewMode; OnUnbound does not reset it, so a recycled
		/// container keeps its mode.
		/// </summary>
		private CompatListViewMode ViewMode { get; set; }

		/// <summary>
		/// Watches this container's own IsSelected while bound so that a selection change
		/// re-applies the visual states; created once here and re-subscribed on each OnBound.
		/// </summary>
		private DependencyPropertyReference<bool> IsSelectedReference { get; }

		public static readonly DependencyProperty CommandStyleMarginProperty = DependencyProperty.Register("CommandStyleMargin",
			typeof(Thickness), typeof(CompatListViewItem), new PropertyMetadata(default(Thickness)));
		public static readonly DependencyProperty ChoiceStyleMarginProperty = DependencyProperty.Register("ChoiceStyleMargin",
			typeof(Thickness), typeof(CompatListViewItem), new PropertyMetadata(default(Thickness)));
		public static readonly DependencyProperty DeleteButtonTextProperty = DependencyProperty.Register("DeleteButtonText",
			typeof(string), typeof(CompatListViewItem), new PropertyMetadata("Delete"));
		public static readonly DependencyProperty IsItemCheckedProperty = DependencyProperty.Register("IsItemChecked",
			typeof(bool), typeof(CompatListViewItem), new PropertyMetadata(false));
		public static readonly DependencyProperty IsDrillDownProperty = DependencyProperty.Register("IsDrillDown",
			typeof(bool), typeof(CompatListViewItem), new PropertyMetadata(false));
		public static readonly DependencyProperty HasHeaderProperty = DependencyProperty.Register("HasHeader",
			typeof(bool), typeof(CompatListViewItem), new PropertyMetadata(false));
		public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText",
			typeof(string), typeof(CompatListViewItem), new PropertyMetadata(null));
		public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.Register("IsOpened",
			typeof(bool), typeof(CompatListViewItem), new PropertyMetadata(false));

		public CompatListViewItem()
		{
			DefaultStyleKey = typeof(CompatListViewItem);
			IsSelectedReference = new DependencyPropertyReference<bool>();
			IsSelectedReference.PropertyChanged += IsSelectedReference_PropertyChanged;
			Loaded += CompatListViewItem_Loaded;
			Unloaded += CompatListViewItem_Unloaded;
		}

		private void CompatListViewItem_Loaded(object sender, RoutedEventArgs e)
		{
			IsLoaded = true;
		}

		private void CompatListViewItem_Unloaded(object sender, RoutedEventArgs e)
		{
			IsLoaded = false;
		}

		/// <summary>
		/// Rebinding to the same item does nothing; otherwise the previous item is released first,
		/// and a null item leaves the container unbound. Example: OnBound(list, b) while bound to a
		/// unbinds a, then binds b.
		/// </summary>
		public void OnBound(CompatListView parent, object item)
		{
			if (_item == item) return;
			OnUnbound(parent, _item);
			if (item == null) return;
			_item = item;

			// configure IsSelectedProperty
			IsSelectedReference.Subscribe(new Binding
			{
				Source = this,
				Path = new PropertyPath("IsSelected"),
			});
			// For an ICompatListItem, selection flows both ways: selecting the row updates the
			// item, and setting the item's IsSelected selects the row.
			var compatItem = item as ICompatListItem;
			if (compatItem != null)
			{
				SetBinding(Windows.UI.Xaml.Controls.Primitives.SelectorItem.IsSelectedProperty, new Binding
				{
					Source = compatItem,
					Path = new PropertyPath("IsSelected"),
					Mode = BindingMode.TwoWay,
				});
			}

			// configure IsDrillDownProperty
			if (item is INavigationItem)
			{
				// Source is compatItem, which is null when the item implements INavigationItem but not
				// ICompatListItem.
				SetBinding(IsDrillDownProperty, new Binding
				{
					Source = compatItem,
					Path = new PropertyPath("HasNext"),
					Mode = BindingMode.OneWay,
				});
			}

			// configure IsItemCheckedProperty
			var checkableItem = item as ICheckableItem;
			if (checkableItem != null)
			{
				SetBinding(IsItemCheckedProperty, new Binding
				{
					Source = checkableItem,
					Path = new PropertyPath("IsItemChecked"),
					Mode = BindingMode.OneWay,
				});
			}

			// configure HasHeaderProperty, HeaderTextProperty
			var headeredItem = item as IHeaderedItem;
			if (headeredItem != null)
			{
				SetBinding(HasHeaderProperty, new Binding
				{
					Source = headeredItem,
					Path = new PropertyPath("HasHeader"),
					Mode = BindingMode.OneWay,
				});
				SetBinding(HeaderTextProperty, new Binding
				{
					Source = headeredItem,
					Path = new PropertyPath("HeaderText"),
					Mode = BindingMode.OneWay,
				});
			}

			// configure IsOpenedProperty
			var openableItem = item as IOpenableItem;
			if (openableItem != null)
			{
				SetBinding(IsOpenedProperty, new Binding
				{
					Source = openableItem,
					Path = new PropertyPath("IsOpened"),
					Mode = BindingMode.OneWay,
				});
			}

			// configure DeleteButtonTextProperty
			SetBinding(DeleteButtonTextProperty, new Binding
			{
				Source = parent,
				Path = new PropertyPath("ItemDeleteButtonText"),
				Mode = BindingMode.OneWay,
			});

			// configure CommandStyleMarginProperty
			SetBinding(CommandStyleMarginProperty, new Binding
			{
				Source = parent,
				Path = new PropertyPath("ItemCommandStyleMargin"),
				Mode = BindingMode.OneWay,
			});

			// configure ChoiceStyleMarginProperty
			SetBinding(ChoiceStyleMarginProperty, new Binding
			{
				Source = parent,
				Path = new PropertyPath("ItemChoiceStyleMargin"),
				Mode = BindingMode.OneWay,
			});

			// configure Enabled
			var eventSource = item as ICompatListItemEventSource;
			// Items that announce enable changes get the visual states re-applied, with animation,
			// on each such event; OnUnbound detaches this handler.
			if (eventSource != null)
			{
				eventSource.EnableChanged += EventSource_EnableChanged;
			}

			// finish
			_isBound = true;
			// _isBound must be set before this call, which applies the states without animation so
			// a freshly bound or recycled container shows its final look at once.
			ApplyViewModeStates(withAnimation: false);
		}

		private void EventSource_EnableChanged(object sender, EventArgs e)
		{
			ApplyViewModeStates(withAnimation: true);
		}

		/// <summary>
		/// Acts only when item is the one currently bound, so an unbind for a different item leaves
		/// the current binding intact.
		/// </summary>
		public void OnUnbound(CompatListView parent, object item)
		{
			if (_item != item) return;

			if (_item == null) return;
			// _isBound is cleared first so that any ApplyViewModeStates call triggered while the
			// bindings are torn down returns at once.
			_isBound = false;
			_item = null;
			IsSelectedReference.Unsubscribe();
			var eventSource = item as ICompatListItemEventSource;
			if (eventSource != null)
			{
				eventSource.EnableChanged -= EventSource_EnableChanged;
			}
			// Every property bound in OnBound is cleared here, so the container keeps no link to
			// the old item or parent; a binding added to OnBound needs a matching line here.
			this.SafeClearValue(Windows.UI.Xaml.Controls.Primitives.SelectorItem.IsSelectedProperty);
			this.SafeClearValue(IsDrillDownProperty);
			this.SafeClearValue(IsItemCheckedProperty);
			this.SafeClearValue(DeleteButtonTextProperty);
			this.SafeClearValue(CommandStyleMarginProperty);
			this.SafeClearValue(ChoiceStyleMarginProperty);
			this.SafeClearValue(HasHeaderProperty);
			this.SafeClearValue(HeaderTextProperty);
			this.SafeClearValue(IsOpenedProperty);
		}

		private void IsSelectedReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ApplyViewModeStates(withAnimation: true);
		}

		protected override void OnPointerReleased(PointerRoutedEventArgs e)
		{
			// IsSelected is read before the base class handles the release, which may select the
			// item. In SingleSelectDelete, a tap on an already selected item therefore ends
			// deselected, while a tap on an unselected one keeps the base result.
			var isSelected = IsSelected;
			base.OnPointerReleased(e);
			if (isSelected && ViewMode.SelectionMode == CompatListViewSelectionMode.SingleSelectDelete)
			{
				// cancelling the selection by pointer on SingleSelectDelete.
				IsSelected = false;
			}
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Template and binding may arrive in either order; both paths call
			// ApplyViewModeStates, and whichever comes second finds both flags set and applies the
			// states.
			IsTemplateAvailable = true;

			// subscribing Click
			var deleteButton = GetTemplateChild("DeleteButton") as Button;
			// A template without a part named DeleteButton simply offers no delete action.
			if (deleteButton != null)
			{
				deleteButton.Click += DeleteButton_Click;
			}

			// set states
			ApplyViewModeStates(withAnimation: false);
		}

		public event TypedEventHandler<CompatListViewItem, RoutedEventArgs> DeleteButtonClicked = null;
		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// The event is raised only in SingleSelectDelete mode and while the bound item allows
			// that mode.
			if (ViewMode.SelectionMode != CompatListViewSelectionMode.SingleSelectDelete || !CheckEnable(ViewMode))
			{
				return;
			}
			DeleteButtonClicked?.Invoke(this, e);
		}

		public void SetViewMode(CompatListViewMode viewMode)
		{
			ViewMode = viewMode;
			// Switching mode animates the transition, but only if the item is loaded.
			ApplyViewModeStates(withAnimation: true);
		}

		/// <summary>
		/// Data that is not an ICompatListItem, and no bound item at all, counts as enabled in
		/// every mode.
		/// </summary>
		private bool CheckEnable(CompatListViewMode viewMode)
		{
			var item = _item as ICompatListItem;
			if (item == null) return true;
			return item.IsEnabled(viewMode);
		}

		private void ApplyViewModeStates(bool withAnimation)
		{
			if (!_isBound) return;

			var enabled = CheckEnable(ViewMode);
			// IsEnabled is updated even before the template exists.
			IsEnabled = enabled;

			if (!IsTemplateAvailable) return;
			// Each of the five state pairs below is set on every call. Example:
			// MultiSelectCheckLeft and enabled gives delete disabled, check-left enabled,
			// check-right disabled, shift-right enabled and shift-left disabled;
			// SingleSelectDelete, enabled and selected turns on both content shifts; a disabled
			// item gets every Disabled state.
			var boolSsdCanBeEnabled = enabled && ViewMode.SelectionMode == CompatListViewSelectionMode.SingleSelectDelete;
			VisualStateManager.GoToState(this, boolSsdCanBeEnabled ?
				"CompatSingleSelectDeleteEnabled" : "CompatSingleSelectDeleteDisabled", withAnimation && IsLoaded);
			var boolMsclCanBeEnabled = enabled && ViewMode.SelectionMode == CompatListViewSelectionMode.MultiSelectCheckLeft;
			VisualStateManager.GoToState(this, boolMsclCanBeEnabled ?
				"CompatMultiSelectCheckLeftEnabled" : "CompatMultiSelectCheckLeftDisabled", withAnimation && IsLoaded);
			var boolMscrCanBeEnabled = enabled && ViewMode.SelectionMode == CompatListViewSelectionMode.MultiSelectCheckRight;
			VisualStateManager.GoToState(this, boolMscrCanBeEnabled ?
				"CompatMultiSelectCheckRightEnabled" : "CompatMultiSelectCheckRightDisabled", withAnimation && IsLoaded);
			VisualStateManager.GoToState(this, boolSsdCanBeEnabled || boolMsclCanBeEnabled ?
				 "CompatContentShiftRightEnabled" : "CompatContentShiftRightDisabled", withAnimation && IsLoaded);
			VisualStateManager.GoToState(this, boolSsdCanBeEnabled && IsSelected ?
				"CompatContentShiftLeftEnabled" : "CompatContentShiftLeftDisabled", withAnimation && IsLoaded);
		}
	}

	public static class CompatListViewItemCapsExtension
	{
		public static CompatListViewItemCaps AddCaps(this CompatListViewItemCaps context, CompatListViewItemCaps adding)
		{
			// Bitwise OR; adding a flag already present changes nothing.
			return context | adding;
		}

		public static CompatListViewItemCaps RemoveCaps(this CompatListViewItemCaps context, CompatListViewItemCaps removing)
		{
			// Clears only the bits set in removing; all other bits stay.
			return context & ~removing;
		}

		/// <summary>
		/// Reinterprets the selection mode's numeric value as a capability flag, so each mode value
		/// must equal the flag bits that enable it. HasFlag is true only when all of those bits are
		/// set, and a mode whose value is zero counts as enabled for any caps.
		/// </summary>
		public static bool IsEnabled(this CompatListViewItemCaps caps, CompatListViewSelectionMode mode)
		{
			var check = (CompatListViewItemCaps)mode;
			return caps.HasFlag(check);
		}
	}
}
