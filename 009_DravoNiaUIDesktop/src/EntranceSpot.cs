using Windows.UI.Xaml;


namespace DravoNia.UI.Desktop
{
	/// <summary>
	/// エントランススポットの接続ターゲットを表します。
	/// </summary>
	public sealed class EntranceSpot : DependencyObject
	{
		/// <summary>
		/// <see cref="EntranceKey"/> の依存関係プロパティを返します。
		/// </summary>
		public static readonly DependencyProperty EntranceKeyProperty = DependencyProperty.Register(
		  "EntranceKey",
		  typeof(string),
		  typeof(EntranceSpot),
		  new PropertyMetadata(null));

		/// <summary>
		/// <see cref="TargetName"/> の依存関係プロパティを返します。
		/// </summary>
		public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register(
		  "TargetName",
		  typeof(string),
		  typeof(EntranceSpot),
		  new PropertyMetadata(null));

		/// <summary>
		/// %EntranceKey を取得または設定します。
		/// </summary>
		public string EntranceKey
		{
			// Stored as dependency properties so both values can be set or bound from XAML; each
			// is null until set.
			get { return (string)GetValue(EntranceKeyProperty); }
			set { SetValue(EntranceKeyProperty, value); }
		}

		/// <summary>
		/// %Name を取得または設定します。
		/// </summary>
		public string TargetName
		{
			// TargetName is kept as a plain string; nothing here resolves it to an element.
			get { return (string)GetValue(TargetNameProperty); }
			set { SetValue(TargetNameProperty, value); }
		}
	}
}
