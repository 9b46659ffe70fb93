/*
 * Shows a trajectory pointer by feeding its points into a DirectX player hosted on a vsync render
 * panel. The panel, its player and the layer token are created when IsActive becomes true after
 * the first Loaded, and removed when it becomes false. Source is watched for collection changes,
 * and each added point is converted to the DirectX point type and pushed to the current player.
 * BufferingSeconds is passed to the player at creation and on later changes, and ClipRect tracks
 * the control's size.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using DravoNiaDX;
using System;
using System.Collections.Specialized;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.DX {
	/// <summary>
	/// 軌跡型ポインタビューです。
	/// </summary>
	public sealed class DXTrajectoryPointerView : Control {
		/// <summary>
		/// Loaded is needed because IsActive changes before the first load are ignored; OnLoaded
		/// replays the current value.
		/// </summary>
		public DXTrajectoryPointerView() {
			DefaultStyleKey = typeof(DXTrajectoryPointerView);
			Loaded += OnLoaded;
			SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// IsActive 依存関係プロパティを識別します。
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty =
			 DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(DXTrajectoryPointerView), new PropertyMetadata(false, OnIsActivePropertyChanged));

		// public
		// --------------------------------

		/// <summary>
		/// このレイヤーがアクティブかどうかを取得または設定します。
		/// </summary>
		public bool IsActive {
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		/// <summary>
		/// Is Active Property に変更があったさいに実行される処理です。
		/// </summary>
		private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as DXTrajectoryPointerView)?.OnIsActiveChanged();
		}

		/// <summary>
		/// IsActiveプロパティに変更があったさいに実行される処理です。
		/// </summary>
		private void OnIsActiveChanged() {
			// Blend では実行しない
			if (DesignMode.DesignModeEnabled) return;

			// 初回のロード前には実行しない
			if (!_isLoaded) return;

			// アクティブだったら、描画パネルを準備する
			if (IsActive) 
			{
				// Setting true again while a panel exists does nothing, because SetupRenderPanel
				// returns early.
				SetupRenderPanel();
			}
			// 非アクティブだったら、描画パネルを撤去する
			else
			{
				// With no panel this does nothing, so a false value before any setup is harmless.
				TeardownRenderPanel();
			}
		}


		/// <summary>
		/// Source 依存関係プロパティを識別します。
		/// </summary>
		public static readonly DependencyProperty SourceProperty =
			 DependencyProperty.Register(nameof(Source), typeof(object), typeof(DXTrajectoryPointerView), new PropertyMetadata(null, OnSourcePropertyChanged));

		// public
		// -------------------------------

		/// <summary>
		/// 表示させる軌跡ポインタを取得または設定します。
		/// </summary>
		public object Source {
			// Any object is accepted, but only a TrajectoryPointer gets subscribed; other values
			// leave the view with no feed.
			get { return GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		/// <summary>
		/// Source プロパティに値が変更されたさいに実行される処理です。
		/// </summary>
		private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as DXTrajectoryPointerView)?.OnSourceChanged(e);
		}

		/// <summary>
		/// Source プロパティに値が変更されたさいに実行される処理です。
		/// </summary>
		/// <param name="e">なんだかんだ引数です。</param>
		private void OnSourceChanged(DependencyPropertyChangedEventArgs e) {
			// 古い軌跡オブジェクトをあれば購読解除する
			var oldPointer = e.OldValue as TrajectoryPointer;
			if (oldPointer != null) {
				// Unsubscribing the old pointer stops its later points from reaching this view's
				// player, and stops it holding a reference to this view.
				oldPointer.CollectionChanged -= source_CollectionChanged;
			}

			// 新しい軌跡オブジェクトをあれば購読する
			var newPointer = e.NewValue as TrajectoryPointer;
			if (newPointer != null) {
				newPointer.CollectionChanged += source_CollectionChanged;
			}
		}

		/// <summary>
		/// 新しい指示点を軌跡に積んだなら、プレイヤーに指示点を差し込む
		/// </summary>
		private void source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Points that arrive while no player exists, before load or while inactive, are
			// dropped; they are not replayed when a player is created later.
			if (_player == null) return;

			switch (e.Action) {
				case NotifyCollectionChangedAction.Add: {
					// One notification can carry several points; each is pushed in the order
					// given.
					foreach(TrajectoryPoint lowPoint in e.NewItems) {
						DravoNiaDX.DXTrajectoryMode converted;
						switch(lowPoint.Mode) {
							case DravoNia.UI.Lite.TrajectoryMode.Spotlight:
								converted = DXTrajectoryMode.Circle;
								break;
							case DravoNia.UI.Lite.TrajectoryMode.LaserPointer:
								converted = DXTrajectoryMode.Line;
								break;
							case DravoNia.UI.Lite.TrajectoryMode.Stroke:
								converted = DXTrajectoryMode.Path;
								break;
							// Any mode not listed above becomes Point.
							default:
								converted = DXTrajectoryMode.Point;
								break;
						}

						var hiPoint = new DravoNiaDX.DXTrajectoryPoint() {
							Id = lowPoint.TrajectoryId,
							Position = lowPoint.Point,
							Microseconds = lowPoint.Microseconds,
							Mode = converted,
							Color = lowPoint.Color,
							Duration = lowPoint.Duration,
							PivotRadius = lowPoint.PivotRadius,
							RangeRadius = lowPoint.RangeRadius
						};

						_player.PushPoint(hiPoint);
					}
					break;
				}

				// Only additions are forwarded, so removing or resetting points in the source
				// leaves the player's points as they are.
				case NotifyCollectionChangedAction.Reset:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Replace:
				default:
					break;
			}
		}

		/// <summary>
		/// BufferingSeconds 依存関係プロパティを識別します。
		/// </summary>
		public static readonly DependencyProperty BufferingSecondsProperty =
			 DependencyProperty.Register(nameof(BufferingSeconds), typeof(double), typeof(DXTrajectoryPointerView), new PropertyMetadata(0.0, OnBufferingSecondsPropertyChanged));

		// public
		// ------------------------------

		/// <summary>
		/// 補間用の秒数を取得または設定します。
		/// </summary>
		public double BufferingSeconds
		{
			get { return (double)GetValue(BufferingSecondsProperty); }
			set { SetValue(BufferingSecondsProperty, value); }
		}

		/// <summary>
		/// BufferingSeconds に値が変更されたさいに実行される処理を記述します。
		/// </summary>
		/// <param name="d">なんだかんだ引数です。</param>
		/// <param name="e">なんだかんだ引数です。</param>
		private static void OnBufferingSecondsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as DXTrajectoryPointerView)?.OnBufferingSecondsChanged();
		}

		/// <summary>
		/// BufferingSeconds に値が変更されたさいに実行される処理を記述します。
		/// </summary>
		private void OnBufferingSecondsChanged() {
			// While inactive the new value is only stored; SetupRenderPanel reads it when it
			// creates the next player.
			if (_player != null) {
				_player.BufferingSeconds = BufferingSeconds;
			}
		}


		/// <summary>
		/// RenderPanel 依存関係プロパティを識別します。
		/// </summary>
		public static readonly DependencyProperty RenderPanelProperty =
			 DependencyProperty.Register(nameof(RenderPanel), typeof(DXVSyncPanel), typeof(DXTrajectoryPointerView), new PropertyMetadata(null));

		// public
		// ------------------------------------

		/// <summary>
		/// 軌跡を表示するためのレンダーパネルを取得または設定します。
		/// </summary>
		public DXVSyncPanel RenderPanel {
			get { return (DXVSyncPanel)GetValue(RenderPanelProperty); }
			set { SetValue(RenderPanelProperty, value); }
		}


		/// <summary>
		/// ClipRect 依存関係プロパティを識別します。
		/// </summary>
		public static readonly DependencyProperty ClipRectProperty =
			 DependencyProperty.Register(nameof(ClipRect), typeof(Rect), typeof(DXTrajectoryPointerView), new PropertyMetadata(new Rect()));

		// public
		// --------------------------------

		/// <summary>
		/// レイヤーの切り抜き矩形を取得します。
		/// </summary>
		public Rect ClipRect {
			get { return (Rect)GetValue(ClipRectProperty); }
			private set { SetValue(ClipRectProperty, value); }
		}


		// friends
		// -----------------------

		/// <summary>
		/// このコントロール のサイズが変更されたときに発生するイベントを処理します。
		/// </summary>
		/// <param name="sender">なんだかんだ引数です。</param>
		/// <param name="e">なんだかんだ引数です。</param>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
			// The clip always starts at the origin; for example, a 300 by 200 control gives a rect
			// at 0,0 with width 300 and height 200.
			ClipRect = new Rect(new Point(), e.NewSize);
		}

		/// <summary>
		/// this.Loaded イベントを処理します。
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			// Blendでは実行しない
			if (DesignMode.DesignModeEnabled) return;

			// Only the first Loaded applies IsActive; later ones, such as after the control is
			// added to the tree again, return here.
			if (_isLoaded) return;
			_isLoaded = true;

			OnIsActiveChanged();
		}


		// private
		// ------------------------------

		/// <summary>
		/// 描画用パネルを撤去する
		/// </summary>
		private void TeardownRenderPanel() {
			if (RenderPanel != null) {
				RenderPanel.Visibility = Visibility.Collapsed;
				// An empty token means no layer was added, so RemoveLayer is skipped.
				if (_playerToken != Guid.Empty) {
					RenderPanel.RemoveLayer(_playerToken);
					_playerToken = Guid.Empty;
				}
				_player = null;
				// Clearing the panel lets the next SetupRenderPanel build a new one.
				RenderPanel = null;
			}
		}

		/// <summary>
		/// 描画用パネルをセットアップする
		/// </summary>
		private void SetupRenderPanel() {
			// すでにパネルがあるなら実行不要
			if (RenderPanel != null) return;

			// 描画用パネルと自身のリソースを用意する
			RenderPanel = new DXVSyncPanel();
			// The resources taken from the panel are given to the player, so the player is created
			// after the panel and then added to it with AddLayer.
			var transit = RenderPanel.TakeResources();

			// プレイヤー(描画補助オブジェクト)を用意する
			_player = new DXTrajectoryPointerPlayer(transit, BufferingSeconds);

			// パネルにプレビューの描画プレイヤーを追加する
			_playerToken = RenderPanel.AddLayer(_player);

			// パネルを可視化する
			RenderPanel.Visibility = Visibility.Visible;
		}


		// 内部状態
		// ------------------------------

		/// <summary>
		/// Loaded済みかどうかを示すフラグです。
		/// </summary>
		private bool _isLoaded = false;


		/// <summary>
		/// プレイヤー識別子です。
		/// </summary>
		private Guid _playerToken = Guid.Empty;

		/// <summary>
		/// 軌跡描画用のプレイヤーです。
		/// </summary>
		private DXTrajectoryPointerPlayer _player = null;
	}
}
