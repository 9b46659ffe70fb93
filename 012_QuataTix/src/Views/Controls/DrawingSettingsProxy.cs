/*
 * A DependencyObject holding a DrawingSettingsViewModel, so a binding can hand drawing settings to
 * XAML as a resource; DocumentPreviewDialog binds DataContext.DrawingSettings into it when loaded.
 */
using System.CodeDom.Compiler;
using Windows.UI.Xaml;
using QuataTix.ViewModels.Edit;

namespace QuataTix.Views.Controls
{
    public sealed class DrawingSettingsProxy : DependencyObject
    {
        /// <summary>
        /// Null until a binding supplies the settings.
        /// </summary>
        public static readonly DependencyProperty DrawingSettingsProperty = DependencyProperty.Register(
            "DrawingSettings", typeof(DrawingSettingsViewModel), typeof(DrawingSettingsProxy), new PropertyMetadata(null));

        public DrawingSettingsViewModel DrawingSettings
        {
            get { return (DrawingSettingsViewModel) GetValue(DrawingSettingsProperty); }
            set { SetValue(DrawingSettingsProperty, value); }
        }
    }
}
