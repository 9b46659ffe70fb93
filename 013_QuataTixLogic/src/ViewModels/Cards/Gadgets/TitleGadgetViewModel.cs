/*
 * Adapts a title gadget model for data binding. Each settable property reads from and writes to
 * the wrapped gadget. On a real change it marks the clip and card dirty states, then raises change
 * notifications for the property and for any property derived from it. HorizontalAlignment is not
 * stored; it is worked out from the vertical and text alignments.
 */
using System;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards.Gadgets;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Cards.Gadgets
{
	public sealed class TitleGadgetViewModel : BindableBase, IDXTextSource
	{
		private readonly IDirtyState _cardDirtyState;
		private readonly IDirtyState _clipDirtyState;
		private readonly TitleGadget _titleGadget;

		public TitleGadgetViewModel(TitleGadget titleGadget, IDirtyState cardDirtyState, IDirtyState clipDirtyState)
		{
			_titleGadget = titleGadget;
			_clipDirtyState = clipDirtyState;
			_cardDirtyState = cardDirtyState;
		}

		public bool HasNoText
		{
			get
			{
				// A single space counts as no text, which matches the Text setter treating a
				// change from empty to one space as no edit.
				return string.IsNullOrEmpty(_titleGadget.Text) || 
					string.Equals(_titleGadget.Text, " ", StringComparison.OrdinalIgnoreCase);
			}
		}

		#region property

		public Color Forecolor
		{
			get { return _titleGadget.Forecolor; }
			set
			{
				if (Equals(_titleGadget.Forecolor, value))
					return;
				_titleGadget.Forecolor = value;
				this.SetDirty();
				this.OnPropertyChanged("Forecolor");
				// Foreground is raised too, and the Foreground setter raises both names as well,
				// so bindings to either the color or the brush see the change.
				this.OnPropertyChanged("Foreground");
			}
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get
			{
				// Only a vertically centred title takes its horizontal position from the text
				// alignment. For example, Center vertical with Right text gives Right. Top
				// vertical, or a text alignment the switch does not list such as Justify, gives
				// Stretch.
				if (VerticalAlignment == VerticalAlignment.Center)
				{
					switch (TextAlignment)
					{
						case TextAlignment.Left:
							return HorizontalAlignment.Left;
						case TextAlignment.Right:
							return HorizontalAlignment.Right;
						case TextAlignment.Center:
							return HorizontalAlignment.Center;
					}
				}
				return HorizontalAlignment.Stretch;
			}
		}

		public string Text
		{
			get { return _titleGadget.Text; }
			set
			{
				var oldText = _titleGadget.Text;
				if (Equals(_titleGadget.Text, value))
					return;
				_titleGadget.Text = value;
				// 初期状態は空なので空に変更しても変わってない状態とみなす。
				if (string.IsNullOrEmpty(oldText) && 
					string.Equals(value, " ", StringComparison.OrdinalIgnoreCase))
				{
					// The gadget already holds the space at this point, but no dirty mark or
					// notification is raised for this change.
					return;
				}
				this.SetDirty();
				this.OnPropertyChanged("Text");
				// HasNoText is computed from Text, so it must be notified along with it.
				this.OnPropertyChanged("HasNoText");
			}
		}

		public double FontSize
		{
			get { return _titleGadget.FontSize; }
			set
			{
				if (Equals(_titleGadget.FontSize, value))
					return;
				_titleGadget.FontSize = value;
				this.SetDirty();
				this.OnPropertyChanged("FontSize");
			}
		}

		public TextAlignment TextAlignment
		{
			get { return _titleGadget.HorizontalAlignment; }
			set
			{
				if (Equals(_titleGadget.HorizontalAlignment, value))
					return;
				_titleGadget.HorizontalAlignment = value;
				this.SetDirty();
				// A new text alignment can change the derived HorizontalAlignment, so both are
				// raised.
				this.OnPropertyChanged("HorizontalAlignment");
				this.OnPropertyChanged("TextAlignment");
			}
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return _titleGadget.VerticalAlignment; }
			set
			{
				if (Equals(_titleGadget.VerticalAlignment, value))
					return;
				_titleGadget.VerticalAlignment = value;
				this.SetDirty();
				this.OnPropertyChanged("VerticalAlignment");
				// HorizontalAlignment depends on VerticalAlignment being Center, so it is raised
				// here too.
				this.OnPropertyChanged("HorizontalAlignment");
			}
		}

		public SolidColorBrush Foreground
		{
			get { return _titleGadget.Foreground; }
			set
			{
				// A null brush skips the color comparison and always goes on to store and notify.
				// A brush whose color equals the current Forecolor ends the call even if it is a
				// different brush object.
				if (value != null && Equals(_titleGadget.Forecolor, value.Color))
					return;
				_titleGadget.Foreground = value;
				this.SetDirty();
				this.OnPropertyChanged("Forecolor");
				this.OnPropertyChanged("Foreground");
			}
		}

		#endregion

		/// <summary>
		/// Marks the clip state before the card state; either one may be null and is then skipped.
		/// </summary>
		void SetDirty()
		{
			if (_clipDirtyState != null)
				_clipDirtyState.SetDirty();
			if (_cardDirtyState != null)
				_cardDirtyState.SetDirty();
		}
	}
}
