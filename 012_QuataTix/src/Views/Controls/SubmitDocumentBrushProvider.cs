/*
 * Chooses one brush out of five configured brushes from three boolean conditions. Setting
 * InSubmission, HasDocument, IsMasked, HasDocumentBrush, HasNoDocumentBrush or AbsentBrush runs
 * OnConditionPropertyChanged, which writes the chosen brush to the read-only CurrentBrush for
 * bindings to use. The two mask brushes have no callback, so a change to them alone leaves
 * CurrentBrush as it is until the next callback runs.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
	public sealed class SubmitDocumentBrushProvider : DependencyObject
	{
		/// <summary>
		/// No change callback: a new mask brush is picked up only when a condition or non-mask
		/// brush changes afterwards.
		/// </summary>
		public static readonly DependencyProperty HasDocumentMaskBrushProperty
		  = DependencyProperty.Register(
			  nameof(HasDocumentMaskBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null));

		public Brush HasDocumentMaskBrush
		{
			get { return (Brush)GetValue(HasDocumentMaskBrushProperty); }
			set { SetValue(HasDocumentMaskBrushProperty, value); }
		}

		public static readonly DependencyProperty HasNoDocumentMaskBrushProperty
		  = DependencyProperty.Register(
			  nameof(HasNoDocumentMaskBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null));

		public Brush HasNoDocumentMaskBrush
		{
			get { return (Brush)GetValue(HasNoDocumentMaskBrushProperty); }
			set { SetValue(HasNoDocumentMaskBrushProperty, value); }
		}

		public static readonly DependencyProperty HasDocumentBrushProperty
		  = DependencyProperty.Register(
			  nameof(HasDocumentBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null, OnConditionPropertyChanged));

		public Brush HasDocumentBrush
		{
			get { return (Brush)GetValue(HasDocumentBrushProperty); }
			set { SetValue(HasDocumentBrushProperty, value); }
		}

		public static readonly DependencyProperty HasNoDocumentBrushProperty
		  = DependencyProperty.Register(
			  nameof(HasNoDocumentBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null, OnConditionPropertyChanged));

		public Brush HasNoDocumentBrush
		{
			get { return (Brush)GetValue(HasNoDocumentBrushProperty); }
			set { SetValue(HasNoDocumentBrushProperty, value); }
		}

		public static readonly DependencyProperty AbsentBrushProperty
		  = DependencyProperty.Register(
			  nameof(AbsentBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null, OnConditionPropertyChanged));

		public Brush AbsentBrush
		{
			get { return (Brush)GetValue(AbsentBrushProperty); }
			set { SetValue(AbsentBrushProperty, value); }
		}

		/// <summary>
		/// InSubmission is the first gate: while it is false, IsMasked and HasDocument have no
		/// effect on CurrentBrush.
		/// </summary>
		public static readonly DependencyProperty InSubmissionProperty
		  = DependencyProperty.Register(
			  nameof(InSubmission), typeof(bool), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(false, OnConditionPropertyChanged));

		public bool InSubmission
		{
			get { return (bool)GetValue(InSubmissionProperty); }
			set { SetValue(InSubmissionProperty, value); }
		}

		public static readonly DependencyProperty HasDocumentProperty
		  = DependencyProperty.Register(
			  nameof(HasDocument), typeof(bool), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(false, OnConditionPropertyChanged));

		public bool HasDocument
		{
			get { return (bool)GetValue(HasDocumentProperty); }
			set { SetValue(HasDocumentProperty, value); }
		}

		public static readonly DependencyProperty IsMaskedProperty
		  = DependencyProperty.Register(
			  nameof(IsMasked), typeof(bool), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(false, OnConditionPropertyChanged));

		public bool IsMasked
		{
			get { return (bool)GetValue(IsMaskedProperty); }
			set { SetValue(IsMaskedProperty, value); }
		}

		/// <summary>
		/// Output only; it stays null until a callback-backed property first changes from its
		/// default, and it is null whenever the chosen brush is unset.
		/// </summary>
		public static readonly DependencyProperty CurrentBrushProperty
		  = DependencyProperty.Register(
			  nameof(CurrentBrush), typeof(Brush), typeof(SubmitDocumentBrushProvider),
			  new PropertyMetadata(null));

		public Brush CurrentBrush
		{
			get { return (Brush)GetValue(CurrentBrushProperty); }
			private set { SetValue(CurrentBrushProperty, value); }
		}

		/// <summary>
		/// Decision order: masked and in submission picks a mask brush by HasDocument; otherwise,
		/// not in submission picks AbsentBrush whatever the other flags are; otherwise the plain
		/// brush is picked by HasDocument. Example: InSubmission true, IsMasked false, HasDocument
		/// true gives HasDocumentBrush, while InSubmission false with IsMasked true still gives
		/// AbsentBrush.
		/// </summary>
		private static void OnConditionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var brushProvider = d as SubmitDocumentBrushProvider;
			if (brushProvider == null)
			{
				return;
			}

			// Every callback re-evaluates all three conditions from current values, so the order
			// in which properties are set does not change the final brush, only the intermediate
			// ones.
			if (brushProvider.IsMasked && brushProvider.InSubmission)
			{
				brushProvider.CurrentBrush = brushProvider.HasDocument ? brushProvider.HasDocumentMaskBrush : brushProvider.HasNoDocumentMaskBrush;
			}
			else if (!brushProvider.InSubmission)
			{
				brushProvider.CurrentBrush = brushProvider.AbsentBrush;
			}
			else
			{
				brushProvider.CurrentBrush = brushProvider.HasDocument ? brushProvider.HasDocumentBrush : brushProvider.HasNoDocumentBrush;
			}
		}
	}
}
