/*
 * Holds an immutable set of drawing options: touch mode, tool, stroke width and colour. All four
 * are fixed by the constructor and read back through get-only properties.
 */
using DravoNia.UI.DX;
using Windows.UI;

namespace QuataTix.Logic.Models.Cards.Gadgets
{
    public sealed class DrawingSettings
    {
        private readonly DrawingTouchMode _drawingTouchMode;
        private readonly DrawingTool _selectedTool;
        /// <summary>
        /// The constructor applies no range check, so any double is kept as the width.
        /// </summary>
        private readonly double _selectedWidth;
        private readonly Color _selectedColor;
        /// <summary>
        /// Each argument is stored unchanged, so changing one option means building a new instance.
        /// </summary>
        public DrawingSettings(
            DrawingTouchMode drawingTouchMode, DrawingTool selectedTool, double selectedWidth, Color selectedColor)
        {
            _drawingTouchMode = drawingTouchMode;
            _selectedTool = selectedTool;
            _selectedWidth = selectedWidth;
            _selectedColor = selectedColor;
        }
        public DrawingTouchMode DrawingTouchMode
        {
            get { return _drawingTouchMode; }
        }
        public DrawingTool SelectedTool
        {
            get { return _selectedTool; }
        }
        public double SelectedWidth
        {
            get { return _selectedWidth; }
        }
        public Color SelectedColor
        {
            get { return _selectedColor; }
        }
    }
}
