/*
 * A ListViewItem that ties its selection and enabled state to an ISelectableViewModel found in its
 * DataContext. When the context becomes such a model, IsSelected is bound two-way to the model's
 * IsSelected. IsEnabled is bound to the Result of a private BooleanOr whose two inputs are
 * CanSelecting and the inverted IsSelecting.Value. When the context becomes null, all four values
 * are cleared.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Lite
{
    public sealed class LiteListViewItem : ListViewItem
    {
        /// <summary>
        /// One instance per container, kept across data-context changes; binding again replaces the
        /// earlier bindings on the same properties.
        /// </summary>
        private readonly BooleanOr _isEnabled = new BooleanOr();

        public LiteListViewItem()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                var viewModel = args.NewValue as ISelectableViewModel;
                // A non-null context that is not an ISelectableViewModel leaves any earlier
                // bindings in place.
                if (viewModel != null)
                {
                    BindingOperations.SetBinding(this, IsSelectedProperty, new Binding { Source = viewModel, Path = new PropertyPath("IsSelected"), Mode = BindingMode.TwoWay });
                    BindingOperations.SetBinding(_isEnabled, BooleanOr.Value1Property, new Binding { Source = viewModel, Path = new PropertyPath("CanSelecting") });
                    // IsSelecting is read through its Value member, and BooleanInverter flips it
                    // before it feeds the second input.
                    BindingOperations.SetBinding(_isEnabled, BooleanOr.Value2Property, new Binding { Source = viewModel, Path = new PropertyPath("IsSelecting.Value"), Converter = new BooleanInverter() });
                    BindingOperations.SetBinding(this, IsEnabledProperty, new Binding { Source = _isEnabled, Path = new PropertyPath("Result") });
                }
            }
            else
            {
                // The container bindings and both BooleanOr inputs are cleared.
                this.SafeClearValue(IsSelectedProperty);
                _isEnabled.SafeClearValue(BooleanOr.Value1Property);
                _isEnabled.SafeClearValue(BooleanOr.Value2Property);
                this.SafeClearValue(IsEnabledProperty);
            }
        }
    }
}
