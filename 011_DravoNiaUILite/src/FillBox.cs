/*
 * Keeps a MatrixTransform and a clip rectangle that map a content area of ContentSize onto a
 * target area of TargetSize. A change to either size recomputes the matrix in place on the
 * MatrixTransform created in the constructor, so anything bound to ViewTransform keeps the same
 * object. The scale and offset come from the rectangle Math2D.CreateUniformRect returns for the
 * two sizes, and ClipRect is set to the target bounds.
 */
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed class FillBox : Windows.UI.Xaml.Controls.ContentControl
    {
        public static readonly DependencyProperty ContentSizeProperty =
            DependencyProperty.Register("ContentSize", typeof(Windows.Foundation.Size), typeof(FillBox),
                new PropertyMetadata(default(Size), OnTransformOperandPropertyChanged));

        public static readonly DependencyProperty TargetSizeProperty =
            DependencyProperty.Register("TargetSize", typeof(Windows.Foundation.Size), typeof(FillBox),
                new PropertyMetadata(default(Size), OnTransformOperandPropertyChanged));

        public static readonly DependencyProperty ClipRectProperty =
            DependencyProperty.Register("ClipRect", typeof(Windows.Foundation.Rect), typeof(FillBox),
                new PropertyMetadata(default(Rect)));

        public static readonly DependencyProperty ViewTransformProperty =
            DependencyProperty.Register("ViewTransform", typeof(Windows.UI.Xaml.Media.MatrixTransform), typeof(FillBox),
                new PropertyMetadata(null));

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Windows.UI.Xaml.Media.Stretch), typeof(FillBox),
                new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// Accepts only finite, strictly positive values; zero, negatives, NaN and infinities all
        /// fail.
        /// </summary>
        private bool ValidateDouble(double value)
        {
            if (double.IsInfinity(value) || double.IsNaN(value))
            {
                return false;
            }
            if (value <= 0)
            {
                return false;
            }
            return true;
        }

        private bool ValidateSize(Size size)
        {
            return this.ValidateDouble(size.Width) && this.ValidateDouble(size.Height);
        }
        
        private void UpdateViewTransform()
        {
            if (this.ViewTransform == null)
                return;
            // If either size fails validation the matrix resets to identity, and ClipRect keeps
            // whatever value it had before.
            if (!this.ValidateSize(this.ContentSize) || !this.ValidateSize(this.TargetSize))
            {
                this.ViewTransform.Matrix = Matrix.Identity;
                return;
            }
            Rect dstRect = Math2D.CreateUniformRect(this.TargetSize, this.ContentSize);
            // Scales so that dstRect's height fills TargetSize.Height and moves dstRect's top-left
            // corner to the origin. Example: dstRect (10, 20, 50, 50) with target height 100 gives
            // mul 2 and offsets -20 and -40, so (10, 20) maps to (0, 0) and the 50-high rectangle
            // becomes 100 high.
            double mul = this.TargetSize.Height / dstRect.Height;
            this.ViewTransform.Matrix = new Matrix(mul, 0, 0, mul, -dstRect.X * mul, -dstRect.Y * mul);
            this.ClipRect = new Rect(new Point(0, 0), this.TargetSize);
        }

        /// <summary>
        /// Shared by ContentSize and TargetSize, so a change to either one triggers a full
        /// recompute.
        /// </summary>
        private static void OnTransformOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as FillBox;
            if (owner == null)
                return;
            owner.UpdateViewTransform();
        }

        public Size ContentSize
        {
            get { return (Size)GetValue(ContentSizeProperty); }
            set { this.SetValue(ContentSizeProperty, value); }
        }
        
        public Size TargetSize
        {
            get { return (Size)GetValue(TargetSizeProperty); }
            set { this.SetValue(TargetSizeProperty, value); }
        }

        public Rect ClipRect
        {
            get { return (Rect)GetValue(ClipRectProperty); }
            private set { this.SetValue(ClipRectProperty, value); }
        }

        public MatrixTransform ViewTransform
        {
            get { return (MatrixTransform)GetValue(ViewTransformProperty); }
            private set { this.SetValue(ViewTransformProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { this.SetValue(StretchProperty, value); }
        }
        
        public FillBox()
        {
            this.DefaultStyleKey = typeof(FillBox);
            // Created once here; because the setter is private, UpdateViewTransform only ever
            // changes this object's Matrix.
            this.ViewTransform = new MatrixTransform();
        }
    }
}
