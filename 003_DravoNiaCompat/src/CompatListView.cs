/*
 * Extends ListView so that one ViewMode value drives the base SelectionMode and
 * IsItemClickEnabled, and is pushed to each realized CompatListViewItem container. While the list
 * is loaded, containers are bound: each receives OnBound and the list subscribes to its
 * DeleteButtonClicked. The IsLoaded flag decides where binding happens. Containers prepared before
 * Loaded are bound in the Loaded handler; later ones are bound in PrepareContainerForItemOverride.
 * They are unbound in Unloaded or in ClearContainerForItemOverride. Item clicks and delete clicks
 * are routed to bindable commands, with an optional converter turning the container into the
 * command parameter.
 */
using System;
using System.Windows.Input;
using DravoNia.UI;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.Compat
{
    public class CompatListView : ListView
    {
        public CompatListView()
        {
            ItemClick += CompatListView_ItemClick;
            Loaded += CompatListView_Loaded;
            Unloaded += CompatListView_Unloaded;
            // The default mode raises no change, so it is applied here as a change applies it.
            OnViewModeChanged();
        }

        /// <summary>
        /// Default text "Delete" for the item delete button; this class only registers and exposes
        /// it.
        /// </summary>
        public static readonly DependencyProperty ItemDeleteButtonTextProperty = DependencyProperty.Register(
            "ItemDeleteButtonText", typeof (string), typeof (CompatListView), new PropertyMetadata("Delete"));

        public static readonly DependencyProperty ItemCommandStyleMarginProperty = DependencyProperty.Register(
            "ItemCommandStyleMargin", typeof (Thickness), typeof (CompatListView), new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty ItemChoiceStyleMarginProperty = DependencyProperty.Register(
            "ItemChoiceStyleMargin", typeof (Thickness), typeof (CompatListView), new PropertyMetadata(default(Thickness)));

        public string ItemDeleteButtonText
        {
            get { return (string) GetValue(ItemDeleteButtonTextProperty); }
            set { SetValue(ItemDeleteButtonTextProperty, value); }
        }

        public Thickness ItemCommandStyleMargin
        {
            get { return (Thickness) GetValue(ItemCommandStyleMarginProperty); }
            set { SetValue(ItemCommandStyleMarginProperty, value); }
        }

        public Thickness ItemChoiceStyleMargin {
            get { return (Thickness) GetValue(ItemChoiceStyleMarginProperty); }
            set { SetValue(ItemChoiceStyleMarginProperty, value); }
        }

        /// <summary>
        /// The default mode is ItemClick. Every change of this property reruns OnViewModeChanged
        /// through the callback below.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof (CompatListViewMode), typeof (CompatListView),
                new PropertyMetadata(CompatListViewMode.ItemClick, OnViewModePropertyChanged));

        private static void OnViewModePropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as CompatListView;
            listView?.OnViewModeChanged();
        }

        public CompatListViewMode ViewMode
        {
            get { return (CompatListViewMode) GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        /// <summary>
        /// Both multi-select modes map to Multiple selection and SingleSelectDelete maps to Single;
        /// in those three, item click is turned off. Any other selection mode means no selection
        /// with ItemClick enabled.
        /// </summary>
        private void OnViewModeChanged()
        {
            switch (ViewMode.SelectionMode)
            {
                case CompatListViewSelectionMode.MultiSelectCheckLeft:
                    SelectionMode = ListViewSelectionMode.Multiple;
                    IsItemClickEnabled = false;
                    break;
                case CompatListViewSelectionMode.MultiSelectCheckRight:
                    SelectionMode = ListViewSelectionMode.Multiple;
                    IsItemClickEnabled = false;
                    break;
                case CompatListViewSelectionMode.SingleSelectDelete:
                    SelectionMode = ListViewSelectionMode.Single;
                    IsItemClickEnabled = false;
                    break;
                default:
                    SelectionMode = ListViewSelectionMode.None;
                    IsItemClickEnabled = true;
                    break;
            }

            // Runs after the base selection properties are set, so already-realized containers
            // pick up the new mode too.
            NotifyViewModeToAll();
        }

        /// <summary>
        /// ContainerFromIndex returns null for items without a realized container, and those are
        /// skipped. They receive the mode when their containers are prepared while loaded, or in
        /// the Loaded handler.
        /// </summary>
        private void NotifyViewModeToAll()
        {
            var items = Items;
            if (items == null)
            {
                return;
            }
            var itemCount = items.Count;
            for (var itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                var container = ContainerFromIndex(itemIndex);
                if (container == null)
                {
                    continue;
                }

                NotifyViewMode(container);
            }
        }

        public static readonly DependencyProperty ItemClickCommandProperty =
            DependencyProperty.Register("ItemClickCommand", typeof (ICommand), typeof (CompatListView),
                new PropertyMetadata(null));

        public ICommand ItemClickCommand
        {
            get { return (ICommand) GetValue(ItemClickCommandProperty); }
            set { SetValue(ItemClickCommandProperty, value); }
        }

        /// <summary>
        /// Typed as object. Only a value implementing ICommandParameterConverter has any effect;
        /// anything else leaves the parameter unchanged.
        /// </summary>
        public static readonly DependencyProperty ItemClickCommandParameterConverterProperty =
            DependencyProperty.Register("ItemClickCommandParameterConverter", typeof (object), typeof (CompatListView),
                new PropertyMetadata(null));

        public object ItemClickCommandParameterConverter
        {
            get { return GetValue(ItemClickCommandParameterConverterProperty); }
            set { SetValue(ItemClickCommandParameterConverterProperty, value); }
        }

        public static readonly DependencyProperty ItemDeleteCommandProperty =
            DependencyProperty.Register("ItemDeleteCommand", typeof (ICommand), typeof (CompatListView),
                new PropertyMetadata(null));

        public ICommand ItemDeleteCommand
        {
            get { return (ICommand) GetValue(ItemDeleteCommandProperty); }
            set { SetValue(ItemDeleteCommandProperty, value); }
        }

        public static readonly DependencyProperty ItemDeleteCommandParameterConverterProperty =
            DependencyProperty.Register("ItemDeleteCommandParameterConverter", typeof (object), typeof (CompatListView),
                new PropertyMetadata(null));

        public object ItemDeleteCommandParameterConverter
        {
            get { return GetValue(ItemDeleteCommandParameterConverterProperty); }
            set { SetValue(ItemDeleteCommandParameterConverterProperty, value); }
        }

        /// <summary>
        /// Guards Loaded and Unloaded so repeated events neither bind nor unbind the same
        /// containers twice. It also tells the container overrides whether binding is their job.
        /// </summary>
        private bool IsLoaded { get; set; }

        /// <summary>
        /// Containers that are not CompatListViewItem are ignored.
        /// </summary>
        private void NotifyViewMode(DependencyObject container)
        {
            var listViewItem = container as CompatListViewItem;
            listViewItem?.SetViewMode(ViewMode);
        }

        /// <summary>
        /// Binds containers that were prepared before the list loaded, since
        /// PrepareContainerForItemOverride skipped them at that time.
        /// </summary>
        private void CompatListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
            {
                return;
            }
            IsLoaded = true;

            var items = Items;
            if (items == null)
            {
                return;
            }
            var itemCount = items.Count;
            for (var itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                var container = ContainerFromIndex(itemIndex);
                if (container == null)
                {
                    continue;
                }

                var item = items[itemIndex];
                NotifyViewMode(container);
                BindItem(container, item);
            }
        }

        /// <summary>
        /// Unbinds every realized container and detaches the delete handlers. After this,
        /// ClearContainerForItemOverride skips the unbind for these containers.
        /// </summary>
        private void CompatListView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            IsLoaded = false;

            var items = Items;
            if (items == null)
            {
                return;
            }
            var itemCount = items.Count;
            for (var itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                var container = ContainerFromIndex(itemIndex);
                if (container == null)
                {
                    continue;
                }

                var item = items[itemIndex];
                UnbindItem(container, item);
            }
        }

        /// <summary>
        /// Items that are already CompatListViewItem instances serve as their own containers. Every
        /// other item is wrapped in a new CompatListViewItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CompatListViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CompatListViewItem();
        }

        /// <summary>
        /// The parameter is the item container, not the data item, unless the converter maps it to
        /// something else.
        /// </summary>
        private object PrepareItemDeleteCommandParameter(object parameter)
        {
            var converter = ItemDeleteCommandParameterConverter as ICommandParameterConverter;
            if (converter == null)
            {
                return parameter;
            }
            return converter.Convert(parameter);
        }

        /// <summary>
        /// The sender container is converted and passed to ItemDeleteCommand. Nothing happens when
        /// the command is unset or CanExecute returns false.
        /// </summary>
        private void ListViewItem_DeleteButtonClicked(CompatListViewItem sender, RoutedEventArgs args)
        {
            if (ItemDeleteCommand != null)
            {
                var parameter = PrepareItemDeleteCommandParameter(sender);
                if (ItemDeleteCommand.CanExecute(parameter))
                {
                    ItemDeleteCommand.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// The delete handler is attached after OnBound. UnbindItem detaches it before OnUnbound,
        /// so the two steps run in mirror order.
        /// </summary>
        private void BindItem(DependencyObject element, object item)
        {
            var listViewItem = element as CompatListViewItem;
            if (listViewItem == null)
            {
                return;
            }

            listViewItem.OnBound(this, item);
            listViewItem.DeleteButtonClicked += ListViewItem_DeleteButtonClicked;
        }

        private void UnbindItem(DependencyObject element, object item)
        {
            var listViewItem = element as CompatListViewItem;
            if (listViewItem == null)
            {
                return;
            }

            listViewItem.DeleteButtonClicked -= ListViewItem_DeleteButtonClicked;
            listViewItem.OnUnbound(this, item);
        }

        /// <summary>
        /// Before Loaded the container is only prepared by the base class; CompatListView_Loaded
        /// gives it the view mode and binds it. The mode comes first: binding applies the item's
        /// states, which read the mode.
        /// </summary>
        protected override void PrepareContainerForItemOverride(
            DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (!IsLoaded)
            {
                // Items are bound later in the Loaded event.
                return;
            }

            NotifyViewMode(element);
            BindItem(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (IsLoaded)
            {
                // If is unloaded, items have been unbound in Unloaded event.
                // So, uses from ClearContainerForItemOverride.
                UnbindItem(element, item);
            }

            // The base cleanup runs last, after the container has been unbound.
            base.ClearContainerForItemOverride(element, item);
        }

        private object PrepareItemClickCommandParameter(object parameter)
        {
            var converter = ItemClickCommandParameterConverter as ICommandParameterConverter;
            if (converter == null)
            {
                return parameter;
            }
            return converter.Convert(parameter);
        }

        /// <summary>
        /// The command parameter is built from the container found for the clicked item. When
        /// ItemClickCommand is unset or refuses the parameter, control falls through to the clicked
        /// item's own ClickCommand.
        /// </summary>
        private void CompatListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (ItemClickCommand != null)
            {
                var container = ContainerFromItem(e.ClickedItem);
                var parameter = PrepareItemClickCommandParameter(container);
                if (ItemClickCommand.CanExecute(parameter))
                {
                    ItemClickCommand.Execute(parameter);
                    // If ItemClickCommand can execute, the item's ClickCommand will not be executed.
                    return;
                }
            }

            // Only data items implementing IClickableItem with a non-null ClickCommand are handled
            // here.
            var clickableItem = e.ClickedItem as IClickableItem;
            if (clickableItem?.ClickCommand == null)
            {
                return;
            }

            var clickableContainer = ContainerFromItem(clickableItem);
            // Reuses the ItemClick converter, so both click paths see the same kind of parameter.
            var clickableParameter = PrepareItemClickCommandParameter(clickableContainer);
            if (!clickableItem.ClickCommand.CanExecute(clickableParameter))
            {
                return;
            }
            clickableItem.ClickCommand.Execute(clickableParameter);
        }
    }
}
