/*
 * Keeps a MatrixTransform that scales and shifts content of ContentSize onto TargetSize. A change
 * to either size runs UpdateViewTransform, which rewrites the Matrix of the one MatrixTransform
 * made in the constructor instead of replacing it, so anything bound to ViewTransform sees the new
 * matrix on the same object. ClipRect is set alongside to cover the target area.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Controls {
	public sealed class FillBox : ContentControl {
		public static readonly DependencyProperty ContentSizeProperty
			= DependencyProperty.Register("ContentSize", typeof(Size), typeof(FillBox), new PropertyMetadata(default(Size), OnTransformOperandPropertyChanged));
		
		public static readonly DependencyProperty TargetSizeProperty
			= DependencyProperty.Register("TargetSize", typeof(Size), typeof(FillBox), new PropertyMetadata(default(Size), OnTransformOperandPropertyChanged));

		public static readonly DependencyProperty ClipRectProperty
			= DependencyProperty.Register("ClipRect", typeof(Rect), typeof(FillBox), new PropertyMetadata(default(Rect)));

		public static readonly DependencyProperty ViewTransformProperty
			= DependencyProperty.Register("ViewTransform", typeof(MatrixTransform), typeof(FillBox), new PropertyMetadata(null));

		public static readonly DependencyProperty StretchProperty
			= DependencyProperty.Register("Stretch", typeof(Stretch), typeof(FillBox), new PropertyMetadata(Stretch.Uniform));

		/// <summary>
		/// Accepts only finite, strictly positive values, so NaN, infinities, zero and negatives
		/// all fail.
		/// </summary>
		private bool ValidateDouble(double value) { 
			if (double.IsInfinity(value) || double.IsNaN(value)) return false;
			if (value <= 0) return false;
			return true;
		}

		private bool ValidateSize(Size size) {
			return ValidateDouble(size.Width) && ValidateDouble(size.Height);
		}
		
		/// <summary>
		/// Until both sizes are finite and positive, the matrix is reset to identity, and the
		/// default Size of 0 by 0 keeps it there until both are set. Otherwise the factor maps the
		/// height of fillRect onto TargetSize.Height, and the offsets move the top-left corner of
		/// fillRect to the origin. With TargetSize 200 by 100 and fillRect at (10, 20) sized 100 by
		/// 50, the factor is 2 and the point (10, 20) lands at (0, 0).
		/// </summary>
		private void UpdateViewTransform() {
			if (ViewTransform == null) return;

			if (!this.ValidateSize(this.ContentSize) || !this.ValidateSize(this.TargetSize)) {
				ViewTransform.Matrix = Matrix.Identity;
				return;
			}

			var fillRect = DravoNia.Foundation.Math2D.CreateUniformRect(TargetSize, ContentSize);

			double factor = TargetSize.Height / fillRect.Height;
			this.ViewTransform.Matrix = new Matrix(factor, 0, 0, factor, -fillRect.X * factor, -fillRect.Y * factor);
														 
			this.ClipRect = new Rect(new Point(0, 0), TargetSize);
		}

		private static void OnTransformOperandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var control = d as FillBox;
			if (control == null) return;
			control.UpdateViewTransform();
		}

		public Size ContentSize {
			get { return (Size)GetValue(ContentSizeProperty); }
			set { SetValue(ContentSizeProperty, value); }
		}

		public Size TargetSize {
			get { return (Size)GetValue(TargetSizeProperty); }
			set { SetValue(TargetSizeProperty, value); }
		}

		public Rect ClipRect {
			get { return (Rect)GetValue(ClipRectProperty); }
			private set { SetValue(ClipRectProperty, value); }
		}

		public MatrixTransform ViewTransform {
			get { return (MatrixTransform)GetValue(ViewTransformProperty); }
			private set { SetValue(ViewTransformProperty, value); }
		}

		public Stretch Stretch {
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		public FillBox() {
			this.DefaultStyleKey = typeof(FillBox);
			this.ViewTransform = new MatrixTransform();
		}
	}
}
