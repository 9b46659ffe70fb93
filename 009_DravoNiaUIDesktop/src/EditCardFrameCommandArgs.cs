using Windows.Foundation;

using DravoNia.UI;

namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// <see cref="Card"/> と <see cref="IAdaptedUI"/> に対して操作をおこなうキーパラメータです。
	/// </summary>
	public sealed class EditCardFrameCommandArgs : IKnownCardScreenRect
	{
		/// <summary>
		/// Held so the arguments can send redraw and rectangle queries back to the view that
		/// created them. It is not checked for null, so a null view fails only when a method is
		/// called.
		/// </summary>
		private readonly DesktopView _desktopView;

		/// <summary>
		/// <see cref="EditCardFrameCommandArgs"/> オブジェクトを初期化します。
		/// </summary>
		/// <param name="desktopView">デスクトップビュー</param>
		/// <param name="viewModel">%Card のビューモデル</param>
		public EditCardFrameCommandArgs(DesktopView desktopView, ICardViewModel viewModel)
		{
			_desktopView = desktopView;
			ViewModel = viewModel;
		}

		/// <summary>
		/// %Card のビューモデルを取得します。
		/// </summary>
		public ICardViewModel ViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// デスクトップ上の %Card の見た目を更新します。
		/// </summary>
		public void UpdateDesktop()
		{
			_desktopView.OnUpdateDesktopRequested();
		}

		/// <summary>
		/// デスクトップ上の %Card の矩形を返します。
		/// </summary>
		/// <param name="viewModel"><see cref="Card"/> のビューモデル</param>
		/// <param name="scaleX">X 方向のスケール</param>
		/// <param name="scaleY">Y 方向のスケール</param>
		/// <param name="pivot">スケールするときのピボット</param>
		/// <param name="adjustLayout">レイアウトを調整するかどうか</param>
		/// <returns></returns>
		public Rect GetScreenRect(ICardViewModel viewModel, double scaleX, double scaleY, Point pivot, bool adjustLayout)
		{
			// The viewModel parameter is used here, not the ViewModel property, so the rectangle
			// can be asked for a different card than the one being edited.
			return _desktopView.QueryScreenRect(new QueryScreenRectEventArgs(viewModel, scaleX, scaleY, pivot, adjustLayout));
		}
	}
}
