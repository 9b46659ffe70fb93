using Windows.Foundation;

using DravoNia.UI;

namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// %Card のスクリーンレートを問い合わせるための発信パラメータです。
	/// </summary>
	public sealed class QueryScreenRectEventArgs
	{
		/// <summary>
		/// <see cref="QueryScreenRectEventArgs"/> オブジェクトを初期化します。
		/// </summary>
		/// <param name="viewModel">探し出す %Card のビューモデル</param>
		/// <param name="scaleX">X 方向のスケール</param>
		/// <param name="scaleY">Y 方向のスケール</param>
		/// <param name="pivot">スケールするときのピボット</param>
		/// <param name="adjustLayout">レイアウトを調整するか</param>
		public QueryScreenRectEventArgs(ICardViewModel viewModel, double scaleX, double scaleY, Point pivot, bool adjustLayout)
		{
			// Values are set once here, and the private setters keep them fixed afterwards, so a
			// handler reads exactly what the caller passed.
			ViewModel = viewModel;
			// Scales are stored as given with no range check, so zero or negative values pass
			// through unchanged.
			ScaleX = scaleX;
			ScaleY = scaleY;
			Pivot = pivot;
			AdjustLayout = adjustLayout;
		}

		/// <summary>
		/// 探し出す %Card のビューモデルを取得します。
		/// </summary>
		public ICardViewModel ViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// レイアウトを調整するかを示す値を取得します。
		/// </summary>
		public bool AdjustLayout
		{
			get;
			private set;
		}

		/// <summary>
		/// X 方向のスケールを取得します。
		/// </summary>
		public double ScaleX
		{
			get;
			private set;
		}

		/// <summary>
		/// Y 方向のスケールを取得します。
		/// </summary>
		public double ScaleY
		{
			get;
			private set;
		}

		/// <summary>
		/// スケールするときのピボットを取得します。
		/// </summary>
		public Point Pivot
		{
			get;
			private set;
		}
	}
}
