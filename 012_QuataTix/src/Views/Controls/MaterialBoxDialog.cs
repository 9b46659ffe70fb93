using DravoNia.UI.Lite;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. The material box: the current folder's items, each opened by a click, with Back and Close,
    /// and the folder commands: new folder, rename, move, copy and delete, each mode applied to the checked items or ended by Cancel.
    /// </summary>
    public sealed partial class MaterialBoxDialog : UserControl
    {
        public MaterialBoxDialog()
        {
            InitializeComponent();
            // The edit-mode flags reach the OR gates in the resources, which the DataContext does not reach.
            BindingOperations.SetBinding(IsRenamingOrMoving, BooleanOr.Value1Property, new Binding { Source = this, Path = new PropertyPath("DataContext.IsRenaming") });
            BindingOperations.SetBinding(IsRenamingOrMoving, BooleanOr.Value2Property, new Binding { Source = this, Path = new PropertyPath("DataContext.IsMoving") });
            BindingOperations.SetBinding(IsCopyingOrDeleting, BooleanOr.Value1Property, new Binding { Source = this, Path = new PropertyPath("DataContext.IsCopying") });
            BindingOperations.SetBinding(IsCopyingOrDeleting, BooleanOr.Value2Property, new Binding { Source = this, Path = new PropertyPath("DataContext.IsDeleting") });
        }
    }
}
