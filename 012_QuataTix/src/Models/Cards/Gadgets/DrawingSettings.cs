/*
 * Holds one fixed snapshot of the drawing input settings: touch mode, tool, stroke width and
 * stroke color. Each value is set once in the constructor and then only read through getters. To
 * change any setting, create a new instance.
 */
namespace QuataTix.Models.Cards.Gadgets
{
    using Windows.UI;
    using DravoNia.UI.DX;

    /// <summary>
    /// DrawnGadget モードにおける描画設定を格納するクラスです。
    /// </summary>
    public sealed class DrawingSettings
    {
        /// <summary>入力モードを取得します。</summary>
        private readonly DrawingTouchMode _drawingTouchMode;

        /// <summary>選択ツールを取得します。</summary>
        private readonly DrawingTool _selectedTool;

        /// <summary>線幅を取得します。</summary>
        private readonly double _selectedWidth;

        /// <summary>選択色を取得します。</summary>
        private readonly Color _selectedColor;
        
        /// <summary>
        /// DrawingSettings クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="drawingTouchMode">入力モード。</param>
        /// <param name="selectedTool">ツール。</param>
        /// <param name="selectedWidth">線幅。</param>
        /// <param name="selectedColor">線色。</param>
        public DrawingSettings(DrawingTouchMode drawingTouchMode, DrawingTool selectedTool, double selectedWidth, Color selectedColor)
        {
            // Arguments are stored exactly as given. Neither the width nor the color is checked,
            // so any range or validity rule for them has to be kept by whoever builds the
            // settings.
            _drawingTouchMode = drawingTouchMode;
            _selectedTool = selectedTool;
            _selectedWidth = selectedWidth;
            _selectedColor = selectedColor;
        }

        /// <summary>
        /// 入力モードを取得します。
        /// </summary>
        public DrawingTouchMode DrawingTouchMode { get { return _drawingTouchMode; } }

        /// <summary>
        /// ツールを取得します。
        /// </summary>
        public DrawingTool SelectedTool { get { return _selectedTool; } }

        /// <summary>
        /// 線幅を取得します。
        /// </summary>
        public double SelectedWidth { get { return _selectedWidth; } }

        /// <summary>
        /// 線色を取得します。
        /// </summary>
        public Color SelectedColor { get { return _selectedColor; } }
    }
}
