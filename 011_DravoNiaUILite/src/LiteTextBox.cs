/*
 * Wraps a templated RichEditBox so that a plain string Text property and the edit box's document
 * stay in step in both directions, with _editBoxTextCache holding the last text read from or
 * written to the document so that a value is not written back into the box it came from. Line
 * spacing is set to exactly FontSize times LineHeightRatio and is reapplied when the ratio, the
 * font size or the alignment changes. Focus is given on the dispatcher only while IsActive and
 * IsFocusRequested are both true. Pastes are reduced to plain text, and each selection change
 * scrolls the ScrollViewer so that the selection stays in view.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using DravoNia.Logging;

namespace DravoNia.UI.Lite {
	/// <summary>
	/// The template must supply both named parts; if either is missing, OnApplyTemplate returns
	/// early and no text, formatting or events reach an edit box.
	/// </summary>
	[TemplatePart(Name = "EditBox", Type = typeof(RichEditBox))]
	[TemplatePart(Name = "ScrollViewer", Type = typeof(ScrollViewer))]
	[ContentProperty(Name = "Text")]
	public sealed class LiteTextBox : Control {
		/// <summary>
		/// Null or empty Text is written to the document as this single space, and ScrollToEnd puts
		/// the caret before a trailing one.
		/// </summary>
		private const string Whitespace = " ";

		/// <summary>
		/// The change callback pushes the new value into the edit box, and EditBox_TextChanged
		/// writes typed text back here; ApplyTextToEditBox skips a value equal to the cache, which
		/// ends that round trip.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text",
			typeof(string),
			typeof(LiteTextBox),
			new PropertyMetadata(null, OnTextPropertyChanged));

		/// <summary>
		/// Set only by the edit box's GotFocus and LostFocus handlers; the setter is private.
		/// </summary>
		public static readonly DependencyProperty HasFocusProperty = DependencyProperty.Register(
			"HasFocus",
			typeof(bool),
			typeof(LiteTextBox),
			new PropertyMetadata(false));

		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
			"TextAlignment",
			typeof(TextAlignment),
			typeof(LiteTextBox),
			new PropertyMetadata(TextAlignment.Left));

		public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register(
			"TextWrapping",
			typeof(TextWrapping),
			typeof(LiteTextBox),
			new PropertyMetadata(TextWrapping.Wrap));

		public static readonly DependencyProperty SelectionHighlightColorProperty = DependencyProperty.Register(
			"SelectionHighlightColor",
			typeof(Brush),
			typeof(LiteTextBox),
			new PropertyMetadata(null));

		private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var LiteTextBox = d as LiteTextBox;
			if(LiteTextBox == null) return;
			LiteTextBox.OnTextChanged();
		}

		private void OnTextChanged() {
			ApplyTextToEditBox();
		}

		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public bool HasFocus {
			get { return (bool)GetValue(HasFocusProperty); }
			private set { SetValue(HasFocusProperty, value); }
		}

		public TextAlignment TextAlignment {
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}

		public TextWrapping TextWrapping {
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

		public Brush SelectionHighlightColor {
			get { return (Brush)GetValue(SelectionHighlightColorProperty); }
			set { SetValue(SelectionHighlightColorProperty, value); }
		}

		/// <summary>
		/// Read with CRLF line breaks in UpdateEditBoxTextCache and compared with Text by
		/// ApplyTextToEditBox.
		/// </summary>
		private string _editBoxTextCache;

		/// <summary>
		/// Each reference is first subscribed to this control's own property in the constructor,
		/// and Subscribe is called again with the edit box as source in OnApplyTemplate.
		/// </summary>
		private readonly DependencyPropertyReference _fontSizeReference;
		private readonly DependencyPropertyReference _textAlignmentReference;

		public static readonly DependencyProperty IsFocusRequestedProperty = DependencyProperty.Register(
			"IsFocusRequested",
			typeof(bool),
			typeof(LiteTextBox),
			new PropertyMetadata(false, OnIsFocusRequestedPropertyChanged));

		private static void OnIsFocusRequestedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var LiteTextBox = d as LiteTextBox;
			if(LiteTextBox == null) return;
			LiteTextBox.OnIsFocusRequestedChanged();
		}

		public bool IsFocusRequested {
			get { return (bool)GetValue(IsFocusRequestedProperty); }
			set { SetValue(IsFocusRequestedProperty, value); }
		}

		/// <summary>
		/// OnIsActiveChanged makes the same check, so focus follows whichever of the two flags
		/// becomes true last.
		/// </summary>
		private void OnIsFocusRequestedChanged() {
			if(!IsActive || !IsFocusRequested) {
				return;
			}
			UpdateFocusInputBox();
		}

		public static readonly DependencyProperty LineHeightRatioProperty = DependencyProperty.Register(
			"LineHeightRatio",
			typeof(double),
			typeof(LiteTextBox),
			new PropertyMetadata(1d, OnLineHeightRatioPropertyChanged));

		private static void OnLineHeightRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var LiteTextBox = d as LiteTextBox;
			if(LiteTextBox == null) return;
			LiteTextBox.OnLineHeightRatioChanged();
		}

		private void OnLineHeightRatioChanged() {
			ApplyLineHeightRatioToEditBox();
		}

		/// <summary>
		/// Stays false until the first load, so that load happens even when the cache matches Text:
		/// at start both are null and compare equal, and without this flag an empty Text would
		/// never be written to the document as the single space.
		/// </summary>
		private bool _isTextLoaded;

		public LiteTextBox() {
			DefaultStyleKey = typeof(LiteTextBox);
			// The line height follows the font size and the alignment.
			_fontSizeReference = new DependencyPropertyReference();
			_fontSizeReference.PropertyChanged += _fontSizeReference_PropertyChanged;
			_fontSizeReference.Subscribe(new Binding { Source = this, Path = new PropertyPath("FontSize") });
			_textAlignmentReference = new DependencyPropertyReference();
			_textAlignmentReference.PropertyChanged += _textAlignmentReference_PropertyChanged;
			_textAlignmentReference.Subscribe(new Binding { Source = this, Path = new PropertyPath("TextAlignment") });
		}

		private void _textAlignmentReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e) {
			ApplyLineHeightRatioToEditBox();
		}

		private void _fontSizeReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e) {
			ApplyLineHeightRatioToEditBox();
		}

		public double LineHeightRatio {
			get { return (double)GetValue(LineHeightRatioProperty); }
			set { SetValue(LineHeightRatioProperty, value); }
		}

		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
			"IsActive",
			typeof(bool),
			typeof(LiteTextBox),
			new PropertyMetadata(false, OnIsActivePropertyChanged));

		private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var LiteTextBox = d as LiteTextBox;
			if(LiteTextBox == null) return;
			LiteTextBox.OnIsActiveChanged();
		}

		private void OnIsActiveChanged() {
			if(!IsActive || !IsFocusRequested) {
				return;
			}
			UpdateFocusInputBox();
		}

		public bool IsActive {
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		private RichEditBox EditBox { get; set; }

		private ScrollViewer ScrollViewer { get; set; }

		protected override void OnApplyTemplate() {
			base.OnApplyTemplate();
			ScrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
			EditBox = GetTemplateChild("EditBox") as RichEditBox;

			if(EditBox == null || ScrollViewer == null) {
				return;
			}

			// Font and line spacing are applied before the text is loaded; the event handlers are
			// attached only after that first load.
			ApplyFontFamily();
			ApplyLineHeightRatioToEditBox();
			ApplyTextToEditBox();

			EditBox.TextChanged += EditBox_TextChanged;
			EditBox.SelectionChanged += EditBox_SelectionChanged;
			EditBox.GotFocus += EditBox_GotFocus;
			EditBox.LostFocus += EditBox_LostFocus;
			EditBox.Paste += EditBox_Paste;

			_fontSizeReference.Subscribe(new Binding {
				Source = EditBox,
				Path = new PropertyPath("FontSize")
			});

			_textAlignmentReference.Subscribe(new Binding {
				Source = EditBox,
				Path = new PropertyPath("TextAlignment")
			});
		}

		/// <summary>
		/// Replaces the default paste so that only the clipboard's plain text is inserted, in place
		/// of any selected text.
		/// </summary>
		private async void EditBox_Paste(object sender, TextControlPasteEventArgs e) {
			if(EditBox == null) {
				return;
			}

			// Handled must be set before the first await, because the event returns to its caller
			// at that point; it is also set when the clipboard has no text, so nothing is pasted
			// then.
			e.Handled = true;

			DataPackageView view = Clipboard.GetContent();
			if(!view.Contains(StandardDataFormats.Text)) {
				return;
			}

			if(EditBox.Document.Selection.Length > 0) {
				EditBox.Document.Selection.Delete(TextRangeUnit.Character, EditBox.Document.Selection.Length);
			}

			string pasteString = await view.GetTextAsync(StandardDataFormats.Text);
			EditBox.Document.Selection.SetText(TextSetOptions.None, pasteString);
			// Moves the start up to the end, so the caret sits after the pasted text: pasting
			// "abc" at position 5 selects 5 to 8, and this moves it to 8 to 8.
			EditBox.Document.Selection.MoveStart(TextRangeUnit.Character, EditBox.Document.Selection.Length);
		}

		private void EditBox_LostFocus(object sender, RoutedEventArgs e) {
			HasFocus = false;
		}

		private void EditBox_GotFocus(object sender, RoutedEventArgs e) {
			HasFocus = true;
		}

		private void EditBox_SelectionChanged(object sender, RoutedEventArgs e) {
			EnsureVisibleSelection();
		}

		private void EditBox_TextChanged(object sender, RoutedEventArgs e) {
			if(EditBox == null) {
				return;
			}
			UpdateEditBoxTextCache();
			// The cache now equals the new Text, so the change callback's ApplyTextToEditBox
			// returns early and the caret is not moved.
			Text = _editBoxTextCache;
		}

		/// <summary>
		/// The spacing uses this control's FontSize: at 20 with a ratio of 1.5 each line is exactly
		/// 30 high.
		/// </summary>
		private void ApplyLineHeightRatioToEditBox() {
			if(EditBox == null) {
				return;
			}

			ITextParagraphFormat defaultFormat = EditBox.Document.GetDefaultParagraphFormat();
			// Text (font) line height ratio.
			defaultFormat.SetLineSpacing(
				LineSpacingRule.Exactly,
				(float)(FontSize * LineHeightRatio)
			);
			EditBox.Document.SetDefaultParagraphFormat(defaultFormat);

			// Set text to apply changes.
			UpdateEditBoxTextCache();
			// The text is set again so the new default format applies to it; an empty document is
			// left as it is.
			if(!string.IsNullOrEmpty(_editBoxTextCache)) {
				EditBox.Document.SetText(TextSetOptions.None, _editBoxTextCache);
			}
		}

		private void ApplyFontFamily() {
			if(EditBox == null) {
				return;
			}

			ITextCharacterFormat characterFormat = EditBox.Document.GetDefaultCharacterFormat();
			// Copies the control's FontFamily source into the document's default character format.
			characterFormat.Name = FontFamily.Source;
			EditBox.Document.SetDefaultCharacterFormat(characterFormat);
		}

		private void ApplyTextToEditBox() {
			if(EditBox == null) {
				return;
			}

			// Returns early when the document already holds Text, compared with the current
			// culture, unless nothing has been loaded yet.
			if(_isTextLoaded && string.Equals(_editBoxTextCache, Text, StringComparison.CurrentCulture)) {
				return;
			}
			_isTextLoaded = true;

			if(string.IsNullOrEmpty(Text)) {
				_editBoxTextCache = Whitespace;
				EditBox.Document.SetText(TextSetOptions.None, Whitespace);
			} else {
				_editBoxTextCache = Text;
				EditBox.Document.SetText(TextSetOptions.None, Text);
			}

			// Moves the caret to the end of the loaded text.
			ScrollToEnd();
		}

		private void UpdateEditBoxTextCache() {
			if(EditBox == null) {
				return;
			}

			string editBoxTextCache;
			// AdjustCrlf and UseCrlf give line breaks as CRLF; NoHidden leaves out hidden text.
			EditBox.Document.GetText(TextGetOptions.AdjustCrlf | TextGetOptions.UseCrlf | TextGetOptions.NoHidden, out editBoxTextCache);
			_editBoxTextCache = editBoxTextCache;
		}

		/// <summary>
		/// Runs on the dispatcher and reads the document again before placing the caret.
		/// </summary>
		private async void ScrollToEnd() {
			await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
				if(EditBox == null) {
					return;
				}

				UpdateEditBoxTextCache();
				// A document holding only the space gets the caret at 0; one ending in a space
				// gets it before that space, so "ab " of length 3 puts it at 2; any other text
				// gets it at its very end.
				if(string.Equals(_editBoxTextCache, Whitespace, StringComparison.OrdinalIgnoreCase)) {
					EditBox.Document.Selection.SetRange(0, 0);
				} else if(_editBoxTextCache.EndsWith(Whitespace, StringComparison.OrdinalIgnoreCase)) {
					EditBox.Document.Selection.SetRange(_editBoxTextCache.Length - 1, _editBoxTextCache.Length - 1);
				} else {
					EditBox.Document.Selection.SetRange(_editBoxTextCache.Length, _editBoxTextCache.Length);
				}
				EnsureVisibleSelection();

				// UpdateFocusInputBox also checks IsActive before focusing.
				if(IsFocusRequested) {
					UpdateFocusInputBox();
				}
			});
		}

		/// <summary>
		/// Scrolls vertically just enough to bring the selection's edge into the scroll viewer's
		/// visible range.
		/// </summary>
		private void EnsureVisibleSelection() {
			if(EditBox == null || ScrollViewer == null) {
				return;
			}

			const PointOptions pointOption = PointOptions.ClientCoordinates | PointOptions.NoHorizontalScroll | PointOptions.NoVerticalScroll;
			Point topPosition, bottomPosition;
			// The first point is the top of the selection's start, the second the bottom of its
			// end, both in client coordinates.
			EditBox.Document.Selection.GetPoint(HorizontalCharacterAlignment.Center, VerticalCharacterAlignment.Top, pointOption | PointOptions.Start, out topPosition);
			EditBox.Document.Selection.GetPoint(HorizontalCharacterAlignment.Center, VerticalCharacterAlignment.Bottom, pointOption, out bottomPosition);

			GeneralTransform transformFromEditBox;
			try {
				// Uses the inverse of the edit-box-to-window transform to move those points into
				// the edit box's own coordinates; a null inverse or an exception, which is logged,
				// skips the scroll.
				transformFromEditBox = EditBox.TransformToVisual(null).Inverse;
				if(transformFromEditBox == null) {
					return;
				}
			} catch(Exception ex) {
				Log.Warn(ex);
				return;
			}
			Point visibleTopPosition = transformFromEditBox.TransformPoint(topPosition);
			Point visibleBottomPosition = transformFromEditBox.TransformPoint(bottomPosition);

			double visibleVerticalOffset = ScrollViewer.VerticalOffset;
			double visibleViewportHeight = ScrollViewer.ViewportHeight;
			double minVerticalValue = visibleVerticalOffset;
			// With offset 100 and viewport height 200, the visible range is 100 to 300; a bottom
			// at 340 scrolls to 140.
			double maxVerticalValue = visibleViewportHeight + visibleVerticalOffset;

			// A positive length keeps the bottom in view, a negative one the top, and an empty
			// caret whichever edge has left the range.
			if(EditBox.Document.Selection.Length > 0) {
				if(visibleBottomPosition.Y > maxVerticalValue) {
					ScrollViewer.ChangeView(null, visibleBottomPosition.Y - visibleViewportHeight, null);
				}
			} else if(EditBox.Document.Selection.Length < 0) {
				if(visibleTopPosition.Y < minVerticalValue) {
					ScrollViewer.ChangeView(null, visibleTopPosition.Y, null);
				}
			} else {
				if(visibleTopPosition.Y < minVerticalValue) {
					ScrollViewer.ChangeView(null, visibleTopPosition.Y, null);
				} else if(visibleBottomPosition.Y > maxVerticalValue) {
					ScrollViewer.ChangeView(null, visibleBottomPosition.Y - visibleViewportHeight, null);
				}
			}
		}

		/// <summary>
		/// Focuses at once, without checking IsActive or IsFocusRequested.
		/// </summary>
		public void FocusInputBox() {
			if(EditBox == null) {
				return;
			}
			EditBox.Focus(FocusState.Pointer);
		}

		/// <summary>
		/// Queued on the dispatcher, so both flags are checked again when it runs, since they may
		/// have changed in the meantime.
		/// </summary>
		private async void UpdateFocusInputBox() {
			await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => {
				if(!IsActive || !IsFocusRequested) {
					return;
				}

				if(EditBox == null) {
					return;
				}

				EditBox.Focus(FocusState.Pointer);
			});
		}
	}
}
