/*
 * A ListView that turns item clicks into command calls and uses LiteListViewItem containers whose
 * DataContext is the item. On a click it first tries ItemClickCommand with the clicked item,
 * passed through CommandParameterConverter when that implements ICommandParameterConverter. If
 * that command is missing or cannot execute, it falls back to the clicked item's own ClickCommand
 * when the item is an IClickableViewModel; that command gets the item's container, converted the
 * same way, rather than the item.
 */
using System;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class LiteListView : ListView
    {
        public static readonly DependencyProperty ItemClickCommandProperty =
            DependencyProperty.Register(nameof(ItemClickCommand), typeof(ICommand), typeof(LiteListView), new PropertyMetadata(null));

        /// <summary>
        /// Typed as object; PrepareParameter uses it only when it implements
        /// ICommandParameterConverter, otherwise parameters pass through unchanged.
        /// </summary>
        public static readonly DependencyProperty CommandParameterConverterProperty =
            DependencyProperty.Register(nameof(CommandParameterConverter), typeof(object), typeof(LiteListView), new PropertyMetadata(null));

        public ICommand ItemClickCommand
        {
            get
            {
                return (ICommand) GetValue(ItemClickCommandProperty);
            }
            set
            {
                SetValue(ItemClickCommandProperty, value);
            }
        }

        public object CommandParameterConverter
        {
            get
            {
                return GetValue(CommandParameterConverterProperty);
            }
            set
            {
                SetValue(CommandParameterConverterProperty, value);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LiteListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that already is a LiteListViewItem is displayed directly with no wrapping
            // container.
            return item is LiteListViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = element as LiteListViewItem;
            if (container != null)
            {
                // Setting DataContext triggers LiteListViewItem's DataContextChanged handler,
                // which binds selection and enabled state to the item.
                container.DataContext = item;
            }
        }

        private object PrepareParameter(object parameter)
        {
            var converter = this.CommandParameterConverter as ICommandParameterConverter;
            if (converter == null)
            {
                return parameter;
            }
            return converter.Convert(parameter);
        }

        public LiteListView()
        {
            // ListView raises ItemClick only while IsItemClickEnabled is true, so the constructor
            // switches it on.
            IsItemClickEnabled = true;
            ItemClick += LiteListView_ItemClick;
        }

        private void LiteListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if(ItemClickCommand != null)
            {
                var parameter = PrepareParameter(e.ClickedItem);
                if (ItemClickCommand.CanExecute(parameter))
                {
                    ItemClickCommand.Execute(parameter);
                    // Returning here keeps the item's own ClickCommand from also running on the
                    // same click.
                    return;
                }
            }

            var viewModel = e.ClickedItem as IClickableViewModel;
            if (viewModel == null)
            {
                return;
            }
            if (viewModel.ClickCommand == null)
            {
                return;
            }
            // The fallback command receives the item's container, converted, not the view model
            // itself.
            var container = this.ContainerFromItem(viewModel);
            var safeParameter = PrepareParameter(container);
            if (!viewModel.ClickCommand.CanExecute(safeParameter))
            {
                return;
            }
            viewModel.ClickCommand.Execute(safeParameter);
        }
    }
}
