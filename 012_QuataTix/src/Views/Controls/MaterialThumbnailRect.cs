using DravoNia.UI.Lite;
using QuataTix.ViewModels.DataExchange;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The material box hands it to its item click command. The thumbnail of a material box
    /// item: it holds the item's view model and tells where it stands on the screen.
    /// </summary>
    public sealed class MaterialThumbnailRect : ContentControl, IKnownScreenRect
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(IMaterialBoxItemViewModel), typeof(MaterialThumbnailRect), new PropertyMetadata(null));

        public IMaterialBoxItemViewModel ViewModel
        {
            get { return (IMaterialBoxItemViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public Rect GetScreenRect()
        {
            return new UIElementLocationPicker { Source = this }.GetScreenRect();
        }
    }
}
