/*
 * Keeps the drawing settings: which of three touch modes (pen, eraser, panning) is on, plus the
 * pen's tool, width and color. Setting one mode flag to true clears the other two. Setting a flag
 * to false clears only that flag, and with no flag set the mode reads as panning. SelectedMode
 * reads and writes the same three flags. ActiveTool and ActiveWidth are derived from the mode, so
 * a mode change, or a pen tool or width change in pen mode, raises change notifications for them.
 */
using System;
using QuataTix.Models.Cards.Gadgets;
using DravoNia.UI.DX;
using Prism.Mvvm;
using Windows.UI;

namespace QuataTix.ViewModels.Edit
{
    public sealed class DrawingSettingsViewModel : BindableBase
    {
        private bool _isEraserSelected;

        private bool _isPanningSelected;

        private bool _isPenSelected;

        private DrawingTool _selectedTool;

        private double _selectedWidth;

        private Color _selectedColor;

        public DrawingSettingsViewModel()
        {
            // Mode is set first so the pen is already selected when tool and width are assigned,
            // which makes their setters raise ActiveTool and ActiveWidth notifications.
            this.SelectedMode = DrawingTouchMode.Pen;
            this.SelectedTool = DrawingTool.Pencil;
            this.SelectedWidth = 6;
            this.SelectedColor = Colors.Black;
        }

        /// <summary>
        /// Pen mode gives the chosen pen tool and eraser mode gives Eraser. Panning, or no flag
        /// set, gives None.
        /// </summary>
        public DrawingTool ActiveTool
        {
            get
            {
                if (this._isPenSelected)
                {
                    return this._selectedTool;
                }

                if (this._isEraserSelected)
                {
                    return DrawingTool.Eraser;
                }

                return DrawingTool.None;
            }
        }

        /// <summary>
        /// The eraser width is fixed and does not follow SelectedWidth.
        /// </summary>
        public double EraserWidth
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Example: with SelectedWidth 6, SelectedMode = Eraser makes this 30, and switching back
        /// to Pen makes it 6 again. With no drawing mode it is 1.
        /// </summary>
        public double ActiveWidth
        {
            get
            {
                if (this._isPenSelected)
                {
                    return this.SelectedWidth;
                }

                if (this._isEraserSelected)
                {
                    return this.EraserWidth;
                }

                return 1;
            }
        }

        /// <summary>
        /// The getter checks pen before eraser, so anything else reads as Panning. The setter only
        /// turns a flag on, and that flag's own setter turns the other two off.
        /// </summary>
        public DrawingTouchMode SelectedMode
        {
            get
            {
                if (this._isPenSelected)
                {
                    return DrawingTouchMode.Pen;
                }

                if (this._isEraserSelected)
                {
                    return DrawingTouchMode.Eraser;
                }

                return DrawingTouchMode.Panning;
            }

            set
            {
                switch (value)
                {
                    case DrawingTouchMode.Panning:
                    {
                        this.IsPanningSelected = true;
                        break;
                    }
                    case DrawingTouchMode.Pen:
                    {
                        this.IsPenSelected = true;
                        break;
                    }
                    case DrawingTouchMode.Eraser:
                    {
                        this.IsEraserSelected = true;
                        break;
                    }
                    default:
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }
                }
            }
        }

        public bool IsPanningSelected
        {
            get
            {
                return this._isPanningSelected;
            }

            set
            {
                // Returns early when nothing changed or the flag was turned off. Clearing the
                // other flags below therefore cannot recurse, because each cleared setter sees
                // false and returns at once.
                if (!this.SetProperty(ref this._isPanningSelected, value) || !this._isPanningSelected)
                {
                    return;
                }

                this.IsEraserSelected = false;
                this.IsPenSelected = false;
                this.OnPropertyChanged("ActiveTool");
                this.OnPropertyChanged("ActiveWidth");
                this.OnPropertyChanged("SelectedMode");
            }
        }

        public bool IsEraserSelected
        {
            get
            {
                return this._isEraserSelected;
            }

            set
            {
                if (!this.SetProperty(ref this._isEraserSelected, value) || !this._isEraserSelected)
                {
                    return;
                }

                this.IsPanningSelected = false;
                this.IsPenSelected = false;
                this.OnPropertyChanged("ActiveTool");
                this.OnPropertyChanged("ActiveWidth");
                this.OnPropertyChanged("SelectedMode");
            }
        }

        public bool IsPenSelected
        {
            get
            {
                return this._isPenSelected;
            }

            set
            {
                // Same pattern as the other two flags: only a change to true clears the other
                // modes and refreshes the derived properties.
                if (!this.SetProperty(ref this._isPenSelected, value) || !this._isPenSelected)
                {
                    return;
                }

                this.IsPanningSelected = false;
                this.IsEraserSelected = false;
                this.OnPropertyChanged("ActiveTool");
                this.OnPropertyChanged("ActiveWidth");
                this.OnPropertyChanged("SelectedMode");
            }
        }

        public DrawingTool SelectedTool
        {
            get
            {
                return this._selectedTool;
            }

            set
            {
                // ActiveTool depends on this value only in pen mode, so it is re-announced only
                // then. The same holds for SelectedWidth and ActiveWidth.
                if (this.SetProperty(ref this._selectedTool, value) && this._isPenSelected)
                {
                    this.OnPropertyChanged("ActiveTool");
                }
            }
        }

        public double SelectedWidth
        {
            get
            {
                return this._selectedWidth;
            }

            set
            {
                if (this.SetProperty(ref this._selectedWidth, value) && this._isPenSelected)
                {
                    this.OnPropertyChanged("ActiveWidth");
                }
            }
        }

        public Color SelectedColor
        {
            get
            {
                return this._selectedColor;
            }

            set
            {
                // The color feeds neither ActiveTool nor ActiveWidth, so only its own change is
                // raised.
                this.SetProperty(ref this._selectedColor, value);
            }
        }
    }
}
