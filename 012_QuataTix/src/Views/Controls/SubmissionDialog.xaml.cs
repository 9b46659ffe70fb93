/*
 * Code-behind for a user control that adds no members of its own; the constructor only loads its
 * XAML through InitializeComponent.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// ユーザー コントロールの項目テンプレートについては、http://go.microsoft.com/fwlink/?LinkID=234236 を参照してください

namespace QuataTix.Views.Controls
{
	public sealed partial class SubmissionDialog : UserControl
	{
		public SubmissionDialog()
		{
			this.InitializeComponent();
		}
	}
}
