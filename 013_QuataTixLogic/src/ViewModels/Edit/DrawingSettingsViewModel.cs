/*
 * Keeps pen, eraser and panning as three mutually exclusive flags. Setting any one to true clears
 * the other two and raises change notifications for the derived ActiveTool, ActiveWidth and
 * SelectedMode. The pen's tool and width persist across mode switches and feed the active values
 * only while pen mode is on.
 */
using QuataTix.Logic.Models.Cards.Gadgets;
using Windows.UI;
using DravoNia.UI.DX;
using System;
using Microsoft.Practices.Prism.Mvvm;

namespace QuataTix.Logic.ViewModels.Edit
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
			// All three flags start false, so this assignment takes effect and turns on pen mode
			// before the tool and width are set.
			this.SelectedMode = DrawingTouchMode.Pen;
			this.SelectedTool = DrawingTool.Marker;
			this.SelectedWidth = 6.0;
			this.SelectedColor = Colors.Black;
		}

		public DrawingTool ActiveTool
		{
			get
			{
				// Pen mode returns the chosen tool, eraser mode maps to Brush, and panning or no
				// flag set gives None.
				if (this._isPenSelected)
				{
					return this._selectedTool;
				}
				if (this._isEraserSelected)
				{
					return DrawingTool.Brush;
				}
				return DrawingTool.None;
			}
		}

		public double EraserWidth
		{
			get
			{
				return 30.0;
			}
		}

		public double ActiveWidth
		{
			get
			{
				// With the pen at the constructor's width this gives 6.0, with the eraser the
				// fixed 30.0, and otherwise 1.0.
				if (this._isPenSelected)
				{
					return this.SelectedWidth;
				}
				if (this._isEraserSelected)
				{
					return this.EraserWidth;
				}
				return 1.0;
			}
		}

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
				// Also reached when every flag has been set false directly, because clearing a
				// flag never selects another mode.
				return DrawingTouchMode.Panning;
			}
			set
			{
				switch (value)
				{
					case DrawingTouchMode.Panning:
						this.IsPanningSelected = true;
						return;
					case DrawingTouchMode.Pen:
						this.IsPenSelected = true;
						return;
					case DrawingTouchMode.Eraser:
						this.IsEraserSelected = true;
						return;
				}
				// Only reached for a value outside the three named modes, such as an integer cast
				// to the enum.
				throw new ArgumentOutOfRangeException("value");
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
				// Only a change to true cascades: clearing the other two flags changes them to
				// false, which fails their own true check, so the setters do not recurse, and the
				// derived properties are raised once, here.
				if (this.SetProperty<bool>(ref this._isPanningSelected, value, "IsPanningSelected") && this._isPanningSelected)
				{
					this.IsEraserSelected = false;
					this.IsPenSelected = false;
					base.OnPropertyChanged("ActiveTool");
					base.OnPropertyChanged("ActiveWidth");
					base.OnPropertyChanged("SelectedMode");
				}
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
				if (this.SetProperty<bool>(ref this._isEraserSelected, value, "IsEraserSelected") && this._isEraserSelected)
				{
					this.IsPanningSelected = false;
					this.IsPenSelected = false;
					base.OnPropertyChanged("ActiveTool");
					base.OnPropertyChanged("ActiveWidth");
					base.OnPropertyChanged("SelectedMode");
				}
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
				if (this.SetProperty<bool>(ref this._isPenSelected, value, "IsPenSelected") && this._isPenSelected)
				{
					this.IsPanningSelected = false;
					this.IsEraserSelected = false;
					base.OnPropertyChanged("ActiveTool");
					base.OnPropertyChanged("ActiveWidth");
					base.OnPropertyChanged("SelectedMode");
				}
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
				// The tool feeds ActiveTool only in pen mode, so in other modes only
				// SelectedTool's own change is announced.
				if (this.SetProperty<DrawingTool>(ref this._selectedTool, value, "SelectedTool") && this._isPenSelected)
				{
					base.OnPropertyChanged("ActiveTool");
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
				if (this.SetProperty<double>(ref this._selectedWidth, value, "SelectedWidth") && this._isPenSelected)
				{
					base.OnPropertyChanged("ActiveWidth");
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
				// No derived property reads the colour, so only its own change is raised.
				this.SetProperty<Color>(ref this._selectedColor, value, "SelectedColor");
			}
		}
	}
}
