/*
 * A templated control that wraps a RichEditBox inside a ScrollViewer and keeps its string Text
 * property in two-way sync with the editor's document. It also sets exact line spacing from
 * FontSize × LineHeightRatio, keeps the caret scrolled into view, and moves focus into the editor
 * on request. OnApplyTemplate looks up both template parts, applies the font, line spacing and
 * text, and then hooks the editor's events. Text changes reach the document through
 * ApplyTextToEditBox, and document edits come back through EditBox_TextChanged. The shared
 * _editBoxTextCache holds the last document text, so a round trip stops instead of rewriting the
 * document again. ScrollToEnd and UpdateFocusInputBox queue their work on the dispatcher, and
 * focus moves only while both IsActive and IsFocusRequested are true.
 */
using System;
using System.Linq;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using DravoNia.Logging;
using DravoNia.UI;

namespace QuataTix.UI.Controls
{
    /// <summary>
    ///     改行が NL のみの場合に別の行として扱われないバグの修正と、
    ///     行間設定用プロパティを利用できるようにした RichEditBox 。
    /// </summary>
    [Windows.UI.Xaml.TemplatePart(Name = "EditBox", Type = typeof(RichEditBox))]
    [Windows.UI.Xaml.TemplatePart(Name = "ScrollViewer", Type = typeof(ScrollViewer))]
    [Windows.UI.Xaml.Markup.ContentProperty(Name = "Text")]
    public sealed class LiteTextBox : Control
    {
        /// <summary>
        /// The two references are created here with callbacks that reapply line spacing, but they
        /// are only bound to the editor's FontSize and TextAlignment once OnApplyTemplate has found
        /// the editor.
        /// </summary>
        public LiteTextBox()
        {
            _fontSizeReference = new DependencyPropertyReference(
                this, RichEditBox.FontSizeProperty, _fontSizeReference_PropertyChanged);
            _textAlignmentReference = new DependencyPropertyReference(
                this, RichEditBox.TextAlignmentProperty, _textAlignmentReference_PropertyChanged);
        }

        #region Text 添付プロパティ

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                name: "Text",
                propertyType: typeof(string),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Ignores any object that is not a LiteTextBox and forwards the change to the instance.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var liteTextBox = d as LiteTextBox;
            if (liteTextBox == null) return;
            liteTextBox.OnTextChanged();
        }

        /// <summary>
        /// When the change came from the editor itself, the cache already equals the new Text, so
        /// ApplyTextToEditBox returns at once and no feedback loop occurs.
        /// </summary>
        private void OnTextChanged()
        {
            ApplyTextToEditBox();
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        /// <summary>
        ///     EditBox が操作されたかどうかを保持する読み取り専用の依存プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty HasFocusProperty =
            DependencyProperty.Register(
                name: "HasFocus",
                propertyType: typeof(bool),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(false));

        /// <summary>
        /// Tracks focus on the inner editor, not on this control, and is changed only by the
        /// editor's GotFocus and LostFocus handlers.
        /// </summary>
        public bool HasFocus
        {
            get { return (bool) GetValue(HasFocusProperty); }
            private set { SetValue(HasFocusProperty, value); }
        }

        /// <summary>
        ///     テキスト行の水平方向の配置を取得または設定します。
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register(
                name: "TextAlignment",
                propertyType: typeof(TextAlignment),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(TextAlignment.Left));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment) GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        ///     自動で折り返す場所がない単語や文が含まれる場合に、
        ///     <see cref="LiteTextBox" /> の幅を親オブジェクトの幅より広くするかどうかを示す値を取得または設定します。
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                name: "TextWrapping",
                propertyType: typeof(TextWrapping),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(TextWrapping.Wrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping) GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        ///     強調対象文字列の背景色を取得または設定します。
        /// </summary>
        public static readonly DependencyProperty SelectionHighlightColorProperty =
            DependencyProperty.Register(
                name: "SelectionHighlightColor",
                propertyType: typeof(Brush),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(null));

        public Brush SelectionHighlightColor
        {
            get { return (Brush) GetValue(SelectionHighlightColorProperty); }
            set { SetValue(SelectionHighlightColorProperty, value); }
        }

        #region IsFocusRequested 添付プロパティ

        /// <summary>
        ///     別コントロールにフォーカスを移してもらうためのフラグを識別します。
        /// </summary>
        public static readonly DependencyProperty IsFocusRequestedProperty =
            DependencyProperty.Register(
                name: "IsFocusRequested",
                propertyType: typeof(bool),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(false, OnIsFocusRequestedPropertyChanged));

        private static void OnIsFocusRequestedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var liteTextBox = d as LiteTextBox;
            if (liteTextBox == null) return;
            liteTextBox.OnIsFocusRequestedChanged();
        }

        /// <summary>
        /// OnIsActiveChanged makes the same check, so whichever of the two flags becomes true
        /// second triggers the focus move. Setting either flag to false does nothing and never
        /// takes focus away.
        /// </summary>
        private void OnIsFocusRequestedChanged()
        {
            if (IsActive && IsFocusRequested)
            {
                UpdateFocusInputBox();
            }
        }

        public bool IsFocusRequested
        {
            get { return (bool) GetValue(IsFocusRequestedProperty); }
            set { SetValue(IsFocusRequestedProperty, value); }
        }

        #endregion

        #region LineHeightRatio

        /// <summary>
        ///     <see cref="LineHeight" /> を設定するかどうかの添付プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty LineHeightRatioProperty =
            DependencyProperty.Register(
                name: "LineHeightRatio",
                propertyType: typeof(double),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(1.0, OnLineHeightRatioPropertyChanged));

        private static void OnLineHeightRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var liteEditorTextBox = d as LiteTextBox;
            if (liteEditorTextBox == null) return;
            liteEditorTextBox.OnLineHeightRatioChanged();
        }

        private void OnLineHeightRatioChanged()
        {
            ApplyLineHeightRatioToEditBox();
        }

        /// <summary>
        /// Multiplies this control's FontSize to give the exact line spacing; for example, FontSize
        /// 20 with ratio 1.2 gives 24.
        /// </summary>
        public double LineHeightRatio
        {
            get { return (double) GetValue(LineHeightRatioProperty); }
            set { SetValue(LineHeightRatioProperty, value); }
        }

        #endregion

        #region IsActive

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(
                name: "IsActive",
                propertyType: typeof(bool),
                ownerType: typeof(LiteTextBox),
                typeMetadata: new PropertyMetadata(false, OnIsActivePropertyChanged));

        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var liteTextBox = d as LiteTextBox;
            if (liteTextBox == null) return;
            liteTextBox.OnIsActiveChanged();
        }

        private void OnIsActiveChanged()
        {
            if (IsActive && IsFocusRequested)
            {
                UpdateFocusInputBox();
            }
        }

        public bool IsActive
        {
            get { return (bool) GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        #endregion

        #region テンプレート要素

        /// <summary>
        /// Placeholder put in an empty editor so the first line keeps its height; ScrollToEnd
        /// recognises it and puts the caret at 0.
        /// </summary>
        private const string Whitespace = " ";

        private RichEditBox EditBox { get; set; }
        private ScrollViewer ScrollViewer { get; set; }

        /// <summary>
        /// If either part is missing, the method returns before any handler is attached and the
        /// control stays inert. Every other method that uses EditBox guards against null for this
        /// reason. On this first call ApplyTextToEditBox always writes the text, because
        /// _isTextLoaded is still false.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ScrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            EditBox = GetTemplateChild("EditBox") as RichEditBox;

            if (EditBox == null || ScrollViewer == null)
            {
                return;
            }

            ApplyFontFamily();
            ApplyLineHeightRatioToEditBox();
            ApplyTextToEditBox();

            EditBox.TextChanged += EditBox_TextChanged;
            EditBox.SelectionChanged += EditBox_SelectionChanged;
            EditBox.GotFocus += EditBox_GotFocus;
            EditBox.LostFocus += EditBox_LostFocus;
            EditBox.Paste += EditBox_Paste;

            // Binding the references to the editor means that any later change to the editor's
            // FontSize or TextAlignment runs the handlers below and reapplies the spacing.
            _fontSizeReference.Subscribe(new Windows.UI.Xaml.Data.Binding
            {
                Source = EditBox,
                Path = new PropertyPath("FontSize"),
            });
            _textAlignmentReference.Subscribe(new Windows.UI.Xaml.Data.Binding
            {
                Source = EditBox,
                Path = new PropertyPath("TextAlignment"),
            });
        }

        // NOTE: UpdateLayout を呼び出した時に、フォントサイズが変化するので、プロパティの値を再設定する
        // http://stackoverflow.com/questions/21824188/why-does-font-size-get-changed-when-updatelayout-is-called
        private void _textAlignmentReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ApplyLineHeightRatioToEditBox();
        }

        private void _fontSizeReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ApplyLineHeightRatioToEditBox();
        }

        /// <summary>
        /// Replaces the built-in paste and inserts plain text only.
        /// </summary>
        private async void EditBox_Paste(object sender, TextControlPasteEventArgs e)
        {
            if (EditBox == null) return;

            // This must be set before the first await, because the handler returns to its caller
            // there and a later assignment would be too late to suppress the default paste. If the
            // clipboard holds no text, nothing is pasted at all.
            e.Handled = true;

            var dataPackageView = Clipboard.GetContent();
            if (!dataPackageView.Contains(StandardDataFormats.Text)) return;

            // 選択部分を削除
            if (EditBox.Document.Selection.Length > 0)
            {
                // The selection is removed before the clipboard is read, so the inserted text
                // replaces it.
                EditBox.Document.Selection.Delete(
                    TextRangeUnit.Character, EditBox.Document.Selection.Length);
            }

            // After inserting, the selection covers the new text, and moving its start by its
            // length collapses it to the end. For example, pasting "abc" at position 5 leaves the
            // caret at 8.
            var str = await dataPackageView.GetTextAsync(StandardDataFormats.Text);

            // 選択部分を入れ替え
            EditBox.Document.Selection.SetText(TextSetOptions.None, str);

            // 入力付近がちゃんと表示されるように移動
            EditBox.Document.Selection.MoveStart(TextRangeUnit.Character, EditBox.Document.Selection.Length);
        }

        private void EditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = false;
        }

        private void EditBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HasFocus = true;
        }

        private void EditBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every caret move or selection change, including the ones made by ScrollToEnd
            // and by typing.
            EnsureVisibleSelection();
        }

        /// <summary>
        /// The document text is read into the cache first and then assigned to Text. The resulting
        /// OnTextChanged finds the cache equal to Text and skips rewriting the editor. Because the
        /// cache is read with CRLF options, Text receives CRLF line breaks.
        /// </summary>
        private void EditBox_TextChanged(object sender, RoutedEventArgs e)
        {
            if (EditBox == null) return;

            // TextChanged が、暗黙的な操作(ロード時の入力)で呼ばれた時の対策
            UpdateEditBoxTextCache();
            Text = _editBoxTextCache;
        }

        #endregion

        #region テキスト設定

        private string _editBoxTextCache;
        private bool _isTextLoaded;
        private readonly DependencyPropertyReference _fontSizeReference;
        private readonly DependencyPropertyReference _textAlignmentReference;

        /// <summary>
        /// Uses this control's FontSize, not the editor's, and writes exact spacing into the
        /// editor's default paragraph format.
        /// </summary>
        private void ApplyLineHeightRatioToEditBox()
        {
            if (EditBox == null) return;

            var paragraphFormat = EditBox.Document.GetDefaultParagraphFormat();

            paragraphFormat.SetLineSpacing(LineSpacingRule.Exactly, (float)(FontSize * LineHeightRatio));

            EditBox.Document.SetDefaultParagraphFormat(paragraphFormat);

            // カーソ/選択位置が入力欄外へ行くのを防止する
            UpdateEditBoxTextCache();
            // Rewriting is skipped when the document reads back empty, so an empty editor is not
            // given text here.
            if (!string.IsNullOrEmpty(_editBoxTextCache))
            {
                // Note: SetRange(x, x) の時に
                // Cursor/SelectionStart が EditBox の末尾へ行くのを防ぐ
                EditBox.Document.SetText(TextSetOptions.None, _editBoxTextCache);
            }
        }

        /// <summary>
        /// Copies the control's FontFamily name into the editor's default character format. This
        /// happens only when the template is applied, so a later FontFamily change does not reach
        /// the editor.
        /// </summary>
        private void ApplyFontFamily()
        {
            if (EditBox == null) return;

            var characterFormat = EditBox.Document.GetDefaultCharacterFormat();
            characterFormat.Name = FontFamily.Source;
            EditBox.Document.SetDefaultCharacterFormat(characterFormat);
        }

        /// <summary>
        /// The early return fires only after the first load, when the cache matches Text, which is
        /// the case whenever the new Text came from the editor.
        /// </summary>
        private void ApplyTextToEditBox()
        {
            if (EditBox == null) return;

            if (_isTextLoaded && string.Equals(_editBoxTextCache, Text))
                return;
            _isTextLoaded = true;

            // Both null and empty Text become the single-space placeholder, in the cache as well
            // as in the document.
            if (string.IsNullOrEmpty(Text))
            {
                // SetText でできる行が大きさを保つように、半角スペースを 1 つだけ入れる
                _editBoxTextCache = Whitespace;
                EditBox.Document.SetText(TextSetOptions.None, Whitespace);
            }
            else
            {
                _editBoxTextCache = Text;
                EditBox.Document.SetText(TextSetOptions.None, Text);
            }

            // Note: EditBox に変更が入ったとき、
            // 入力位置の判定はEditBoxのレンダリング後に行う必要があるため Invoke
            ScrollToEnd();
        }

        /// <summary>
        /// AdjustCrlf with UseCrlf reads line breaks as CRLF, and NoHidden leaves hidden text out.
        /// The result replaces the cache and is not returned.
        /// </summary>
        private void UpdateEditBoxTextCache()
        {
            if (EditBox == null) return;

            string text;
            EditBox.Document.GetText(TextGetOptions.AdjustCrlf | TextGetOptions.UseCrlf | TextGetOptions.NoHidden,
                out text);
            _editBoxTextCache = text;
        }

        #endregion

        #region ScrollViewer 表示状態更新

        /// <summary>
        /// The work is queued at Normal priority so that caret placement and scrolling run after
        /// the new text has been processed. The cache is read again inside the callback because it
        /// may have changed in the meantime.
        /// </summary>
        private async void ScrollToEnd()
        {
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                if (EditBox == null) return;

                UpdateEditBoxTextCache();
                // Three cases decide where the caret goes. The placeholder " " puts it at 0. Text
                // ending in a space, such as "ab " with length 3, puts it at 2, before that space.
                // Any other text, such as "abc", puts it at the end, 3.
                if (string.Equals(_editBoxTextCache, Whitespace, StringComparison.OrdinalIgnoreCase))
                {
                    // 空のテキストボックスである (半角スペース 1 つのみが入っている)
                    EditBox.Document.Selection.SetRange(0, 0);
                }
                else if (_editBoxTextCache.EndsWith(Whitespace, StringComparison.OrdinalIgnoreCase))
                {
                    // 末尾のスペースは無視する
                    // EndsWith で判定しているのは、テキストの末尾が改行文字などの制御文字の場合に対応するため
                    EditBox.Document.Selection.SetRange(_editBoxTextCache.Length - 1, _editBoxTextCache.Length - 1);
                }
                else
                {
                    EditBox.Document.Selection.SetRange(_editBoxTextCache.Length, _editBoxTextCache.Length);
                }

                EnsureVisibleSelection();

                // Focusing again after the text is loaded lets a pending request take effect once
                // the editor content is ready; UpdateFocusInputBox still checks IsActive.
                if (IsFocusRequested)
                {
                    UpdateFocusInputBox();
                }
            });
        }

        /// <summary>
        /// Scrolls the ScrollViewer by the smallest amount that brings the caret or the moving end
        /// of the selection into view.
        /// </summary>
        private void EnsureVisibleSelection()
        {
            if (EditBox == null || ScrollViewer == null)
            {
                return;
            }

            Point from, to;
            // The first point is the top of the selection start and the second is the bottom of
            // the selection end, both in client coordinates and measured without scrolling the
            // editor itself.
            EditBox.Document.Selection.GetPoint(
                HorizontalCharacterAlignment.Center, VerticalCharacterAlignment.Top,
                PointOptions.Start | PointOptions.ClientCoordinates | PointOptions.NoHorizontalScroll | PointOptions.NoVerticalScroll, out from);
            EditBox.Document.Selection.GetPoint(
                HorizontalCharacterAlignment.Center, VerticalCharacterAlignment.Bottom,
                PointOptions.ClientCoordinates | PointOptions.NoHorizontalScroll | PointOptions.NoVerticalScroll, out to);

            // EditBox の座標系へ変換
            GeneralTransform generalTransform;
            try
            {
                // The inverse of the editor-to-root transform maps the client points into the
                // editor's own space. A null inverse, or any exception while getting it, skips
                // scrolling, and the exception is logged.
                generalTransform = EditBox.TransformToVisual(null).Inverse;
                if (generalTransform == null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return;
            }

            var editBoxFrom = generalTransform.TransformPoint(from);
            var editBoxTo = generalTransform.TransformPoint(to);

            // 描画範囲
            var viewportTop = ScrollViewer.VerticalOffset;
            var viewportHeight = ScrollViewer.ViewportHeight;
            var viewportBottom = viewportHeight + viewportTop;

            // A positive length checks only the bottom point, a negative length checks only the
            // top point, and a collapsed caret checks both.
            if (EditBox.Document.Selection.Length > 0)
            {
                // 前方部分に選択範囲がある場合 (前方選択中) の処理
                if (editBoxTo.Y > viewportBottom)
                {
                    // Aligns the bottom of the text with the bottom of the viewport. For example,
                    // with offset 100 and height 200 the viewport bottom is 300, so a point at 340
                    // gives a new offset of 140.
                    ScrollViewer.ChangeView(null, editBoxTo.Y - viewportHeight, null);
                }
            }
            else if (EditBox.Document.Selection.Length < 0)
            {
                // 後方部分に選択範囲がある場合 (後方選択中) の処理
                if (editBoxFrom.Y < viewportTop)
                {
                    // Aligns the top of the selection with the top of the viewport.
                    ScrollViewer.ChangeView(null, editBoxFrom.Y, null);
                }
            }
            else
            {
                // 選択範囲がない場合の処理
                if (editBoxFrom.Y < viewportTop)
                {
                    ScrollViewer.ChangeView(null, editBoxFrom.Y, null);
                }
                else if (editBoxTo.Y > viewportBottom)
                {
                    ScrollViewer.ChangeView(null, editBoxTo.Y - viewportHeight, null);
                }
            }
        }

        #endregion

        #region フォーカス操作

        /// <summary>
        /// Public entry that focuses the editor directly with Pointer focus state. It does nothing
        /// before the template has been applied.
        /// </summary>
        public void FocusInputBox()
        {
            if (EditBox == null) return;

            EditBox.Focus(FocusState.Pointer);
        }

        /// <summary>
        /// Both flags are checked again inside the queued callback because they may have changed
        /// between queueing and running.
        /// </summary>
        private async void UpdateFocusInputBox()
        {
            // NOTE: Appbar 非表示時などで IsActive が true になるステートが存在する
            // IsActive 以外の要素も判別に使用する必要有り
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                if (!IsActive || !IsFocusRequested)
                {
                    return;
                }

                if (EditBox == null) return;

                FocusInputBox();
            });
        }

        #endregion
    }
}
