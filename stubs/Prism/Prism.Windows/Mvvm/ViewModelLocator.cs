// Stands in for Prism for Windows (Prism.Windows.Mvvm.ViewModelLocator), which is not served.
using System;
using System.Reflection;
using Windows.UI.Xaml;

namespace Prism.Windows.Mvvm
{
    /// <summary>
    /// A view that sets AutoWireViewModel gets as its DataContext the view model named after it:
    /// N.Views.XPage gets N.ViewModels.XPageViewModel, made by the application's Resolve.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        /// <summary>Makes a view model of the given type; set by the application.</summary>
        internal static Func<Type, object> ViewModelFactory = Activator.CreateInstance;

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as FrameworkElement;
            if (view == null || !(bool)e.NewValue) return;
            var viewType = view.GetType();
            var viewModelType = viewType.GetTypeInfo().Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
            {
                view.DataContext = ViewModelFactory(viewModelType);
            }
        }
    }
}
