/*
 * Exposes a title gadget model to XAML binding and to the DX text renderer, passing every property
 * read and write straight through to the model. Setters that change a value mark the clip and card
 * dirty states and raise change notifications for the property and for any property derived from
 * it. So a colour change also refreshes Foreground, and an alignment change refreshes the computed
 * HorizontalAlignment. Text has one silent exception, described at its setter. The model is the
 * only stored state; the view model keeps no copies of its values.
 */
using DravoNia.Foundation;
using QuataTix.Models.Cards.Gadgets;
using DravoNia.UI.DX;
using Prism.Mvvm;
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.ViewModels.Cards.Gadgets
{
    public sealed class TitleGadgetViewModel : BindableBase, IDXTextSource
	{
        /// <summary>
        /// Both dirty states are optional; SetDirty skips whichever one is null.
        /// </summary>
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
            // A title holding only a single space counts as empty, matching the placeholder value
            // the Text setter stores without raising any change.
            get { return string.IsNullOrEmpty(_titleGadget.Text) || string.Equals(_titleGadget.Text, " ", StringComparison.OrdinalIgnoreCase); }
        }

        public Color Forecolor
        {
            get { return _titleGadget.Forecolor; }
            set
            {
                if (Equals(_titleGadget.Forecolor, value))
                    return;

                _titleGadget.Forecolor = value;
                SetDirty();
                OnPropertyChanged();
                OnPropertyChanged(nameof(Foreground));
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                // Text alignment decides horizontal placement only when the text is vertically
                // centred; for example, Top with Right yields Stretch, while Center with Right
                // yields Right.
                if (VerticalAlignment == VerticalAlignment.Center)
                {
                    switch (TextAlignment)
                    {
                        case TextAlignment.Center:
                            return HorizontalAlignment.Center;
                        case TextAlignment.Left:
                            return HorizontalAlignment.Left;
                        case TextAlignment.Right:
                            return HorizontalAlignment.Right;
                    }
                }

                // Also reached for any TextAlignment other than Center, Left or Right, such as
                // Justify.
                return HorizontalAlignment.Stretch;
            }
        }

        public string Text
        {
            get { return _titleGadget.Text; }
            set
            {
                // The previous text is captured before the model is overwritten, because the check
                // below needs the old value.
                var text = _titleGadget.Text;

                if (Equals(_titleGadget.Text, value))
                    return;

                _titleGadget.Text = value;

                // Replacing null or empty text with one space is stored in the model but not
                // treated as an edit, so no dirty flag is set and no notifications are raised.
                if (string.IsNullOrEmpty(text) && string.Equals(value, " ", StringComparison.OrdinalIgnoreCase))
                    return;

                SetDirty();
                OnPropertyChanged();
                OnPropertyChanged(nameof(HasNoText));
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
                SetDirty();
                OnPropertyChanged();
            }
        }

        public TextAlignment TextAlignment
        {
            // Backed by the model's HorizontalAlignment, while the view model's own
            // HorizontalAlignment is the derived layout value, so the setter raises both
            // notifications.
            get { return _titleGadget.HorizontalAlignment; }
            set
            {
                if (Equals(_titleGadget.HorizontalAlignment, value))
                    return;

                _titleGadget.HorizontalAlignment = value;
                SetDirty();
                OnPropertyChanged(nameof(HorizontalAlignment));
                OnPropertyChanged();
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
                SetDirty();
                OnPropertyChanged();
                OnPropertyChanged(nameof(HorizontalAlignment));
            }
        }

        public SolidColorBrush Foreground
        {
            get { return _titleGadget.Foreground; }
            set
            {
                // Compares only the brush colour with the stored forecolor; a null brush fails the
                // type test, so it is always stored and marks the gadget dirty.
                if ((value is SolidColorBrush) && Equals(_titleGadget.Forecolor, value.Color))
                    return;

                _titleGadget.Foreground = value;
                SetDirty();
                OnPropertyChanged(nameof(Forecolor));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Marks the clip before the card; either state may be absent.
        /// </summary>
        private void SetDirty()
        {
            if (_clipDirtyState != null)
            {
                _clipDirtyState.SetDirty();
            }
            if (_cardDirtyState != null)
            {
                _cardDirtyState.SetDirty();
            }
        }
    }
}
