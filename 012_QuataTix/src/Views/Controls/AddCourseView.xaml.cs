/*
 * Code-behind for the course registration control; its constructor only builds the element tree
 * defined in XAML.
 */
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// 授業の登録のページのコントロールです。
    /// </summary>
    public sealed partial class AddCourseView : UserControl
    {
        public AddCourseView()
        {
            this.InitializeComponent();
        }
    }
}
