/*
 * Shows a Text and a CheckmarkVisibility value and publishes a read-only TapeGeometry: an outline
 * with saw-tooth notches on its left and right edges. ArrangeOverride rebuilds the geometry
 * whenever the arranged size changes and stores it in the dependency property. This class does not
 * draw it itself.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// テープ型のラベルコントロールです．
    /// </summary>
    public sealed class TapeLabel
        : Control
    {
        /// <summary>
        /// Size the current TapeGeometry was built for; Size.Empty means none has been built yet.
        /// </summary>
        Size _currentPathSize;

        #region Constructor
        /// <summary>
        /// <see cref="TapeLabel"/>クラスの新規インスタンスを初期化します．
        /// </summary>
        public TapeLabel()
        {
            // Starting at Size.Empty makes the first arrange always build a geometry, since
            // IsEmpty stays true until a real size is stored.
            _currentPathSize = Size.Empty;

            DefaultStyleKey = typeof(TapeLabel);
        }
        #endregion

        #region TextDependencyProperty
        /// <summary>
        /// テキストの内容を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(TapeLabel),
                new PropertyMetadata(null));

        /// <summary>
        /// テキストの内容を取得または設定します．
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        #endregion

        #region TabeGeometryDependencyPropertiy
        /// <summary>
        /// テープのジオメトリを指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty TapeGeometryProperty
            = DependencyProperty.Register(
                nameof(TapeGeometry),
                typeof(Geometry),
                typeof(TapeLabel),
                new PropertyMetadata(null));

        /// <summary>
        /// テープのジオメトリを取得します．
        /// </summary>
        public Geometry TapeGeometry
        {
            get
            {
                return (Geometry)GetValue(TapeGeometryProperty);
            }
            private set
            {
                SetValue(TapeGeometryProperty, value);
            }
        }
        #endregion
        #region CheckmarkVisibilityDependencyProperty
        /// <summary>
        /// チェックマークの表示の有無を指定するバインダブルプロパティです．
        /// </summary>
        public static readonly DependencyProperty CheckmarkVisibilityProperty =
            DependencyProperty.Register(
                nameof(CheckmarkVisibility),
                typeof(Visibility),
                typeof(TapeLabel),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// チェックマークの表示の有無を取得または設定します．
        /// </summary>
        /// <remarks>
        /// デフォルトは<see cref="Visibility.Visible"/>です．
        /// </remarks>
        public Visibility CheckmarkVisibility
        {
            get
            {
                return (Visibility)GetValue(CheckmarkVisibilityProperty);
            }
            set
            {
                SetValue(CheckmarkVisibilityProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Builds one figure from straight segments whose notch depth is step = Height / 6, with
        /// three notches on each side edge; the width does not affect step.
        /// </summary>
        static Geometry CreateTapeGeometry(Size size)
        {
            var geom = new PathGeometry();
            var figures = geom.Figures;

            // Example, 120x60: step 10; from (10,0) to (120,0), the right edge zigzags (110,10),
            // (120,20), (110,30), (120,40), (110,50), (120,60), then (0,60), up the left through
            // (10,50), (0,40), (10,30), (0,20), (10,10), (0,0), and back to (10,0).
            double step = size.Height / 6;
            var fig = new PathFigure { StartPoint = new Point(step, 0), };
            var segments = fig.Segments;
            segments.Add(new LineSegment { Point = new Point(size.Width, 0) });
            segments.Add(new LineSegment { Point = new Point(size.Width - step, step) });
            segments.Add(new LineSegment { Point = new Point(size.Width, step * 2) });
            segments.Add(new LineSegment { Point = new Point(size.Width - step, step * 3) });
            segments.Add(new LineSegment { Point = new Point(size.Width, step * 4) });
            segments.Add(new LineSegment { Point = new Point(size.Width - step, step * 5) });
            segments.Add(new LineSegment { Point = new Point(size.Width, step * 6) });
            segments.Add(new LineSegment { Point = new Point(0, step * 6) });
            segments.Add(new LineSegment { Point = new Point(step, step * 5) });
            segments.Add(new LineSegment { Point = new Point(0, step * 4) });
            segments.Add(new LineSegment { Point = new Point(step, step * 3) });
            segments.Add(new LineSegment { Point = new Point(0, step * 2) });
            segments.Add(new LineSegment { Point = new Point(step, step * 1) });
            segments.Add(new LineSegment { Point = new Point(0, step*0) });
            // The last segment returns to the start point and closes the outline without setting
            // IsClosed; with height 0, step is 0 and every notch collapses flat.
            segments.Add(new LineSegment { Point = new Point(step, 0) });
            figures.Add(fig);
            return geom;
        }

        /// <summary>
        /// レイアウトを計算するときに使用される幅と高さを取得します。
        /// </summary>
        /// <param name="finalSize">
        /// これが親の場合にこの要素に使用する親のサイズを示す Size。 
        /// /// </param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The geometry is built from the size returned by the base arrange, not from
            // finalSize.
            var size = base.ArrangeOverride(finalSize);

            // Rebuilding only when the size changes avoids a new PathGeometry and a property
            // change on every arrange pass.
            if (_currentPathSize.IsEmpty || _currentPathSize != size)
            {
                TapeGeometry = CreateTapeGeometry(size);
                _currentPathSize = size;
            }

            return size;
        }
    }
}
