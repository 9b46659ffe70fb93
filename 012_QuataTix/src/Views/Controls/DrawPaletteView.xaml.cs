/*
 * A palette control lets the user pick a drawing tool, colour and stroke width from three list
 * boxes, and exposes each choice as a dependency property so it can be bound. The sync runs both
 * ways. When a property changes, its callback selects the matching list item. When the user picks
 * an item, the selection handler writes that item's value back into the property. Width is matched
 * to the nearest item rather than an exact one. The two item classes compare by value, so two
 * separate instances holding the same tool or width count as equal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Imaging;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using DravoNia.UI.DX;
// ReSharper disable AssignNullToNotNullAttribute

namespace QuataTix.Views.Controls
{
    public sealed partial class DrawPaletteView
    {
        public static readonly DependencyProperty SelectedToolProperty = DependencyProperty.Register("SelectedTool", typeof(DrawingTool), typeof(DrawPaletteView), new PropertyMetadata(DrawingTool.Pencil, OnSelectedToolPropertyChanged));

        private static void OnSelectedToolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The list box field stays null until InitializeComponent assigns it, so a change that
            // arrives earlier is skipped here. The constructor applies the current value once the
            // lists exist.
            var me = d as DrawPaletteView;
            if (me == null) return;
            if (me.ToolListBox == null) return;
            // If no item matches, FirstOrDefault yields null and the selection is cleared. The
            // property keeps its unmatched value, because the handler ignores an empty AddedItems.
            me.ToolListBox.SelectedItem = me.ToolListBox.Items.Where(item =>
            {
                var toolItem = item as DrawToolItem;
                if (toolItem == null) return false;
                return toolItem.Tool == me.SelectedTool;
            }).FirstOrDefault();
        }
        public DrawingTool SelectedTool
        {
            get { return (DrawingTool)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(DrawPaletteView), new PropertyMetadata(Colors.Black, OnSelectedColorPropertyChanged));

        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as DrawPaletteView;
            if (me == null) return;
            if (me.ColorListBox == null) return;
            // Color is a struct whose == compares all four channels, so a colour differing only in
            // alpha does not match.
            me.ColorListBox.SelectedItem = me.ColorListBox.Items.Where(item =>
            {
                var colorItem = item as DrawColorItem;
                if (colorItem == null) return false;
                return colorItem.Color == me.SelectedColor;
            }).FirstOrDefault();
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedWidthProperty = DependencyProperty.Register("SelectedWidth", typeof(double), typeof(DrawPaletteView), new PropertyMetadata(1.0, OnSelectedWidthPropertyChanged));

        private static void OnSelectedWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as DrawPaletteView;
            if (me == null) return;
            if (me.WidthListBox == null) return;
            // Items are ordered by distance from the requested width, and non-width items sort
            // last via MaxValue. With items 1, 3 and 5 and a value of 2.5, the distances are 1.5,
            // 0.5 and 2.5, so item 3 is chosen. Its handler then sets SelectedWidth to 3, which
            // snaps the property to an item. For a tie such as 2.0, OrderBy is stable, so the
            // earlier item (1) wins.
            me.WidthListBox.SelectedItem = me.WidthListBox.Items.OrderBy(item =>
            {
                var widthItem = item as DrawWidthItem;
                if (widthItem == null) return double.MaxValue;
                return Math.Abs(widthItem.Width - me.SelectedWidth);
            }).FirstOrDefault();
        }

        public double SelectedWidth
        {
            get { return (double)GetValue(SelectedWidthProperty); }
            set { SetValue(SelectedWidthProperty, value); }
        }

        /// <summary>
        /// A property's default value does not invoke its changed callback, so the initial
        /// selection must be applied here, after InitializeComponent has created the lists.
        /// </summary>
        public DrawPaletteView()
        {
            this.InitializeComponent();

            this.ToolListBox.SelectedItem = ToolListBox.Items.Where(item =>
            {
                var toolItem = item as DrawToolItem;
                if (toolItem == null) return false;
                return toolItem.Tool == SelectedTool;
            }).FirstOrDefault();
            this.ColorListBox.SelectedItem = ColorListBox.Items.Where(item =>
            {
                var colorItem = item as DrawColorItem;
                if (colorItem == null) return false;
                return colorItem.Color == SelectedColor;
            }).FirstOrDefault();
            this.WidthListBox.SelectedItem = WidthListBox.Items.OrderBy(item =>
            {
                var widthItem = item as DrawWidthItem;
                if (widthItem == null) return double.MaxValue;
                return Math.Abs(widthItem.Width - SelectedWidth);
            }).FirstOrDefault();
        }

        private void ToolListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection arrives with no added items, and it must not reset the property.
            if (e.AddedItems.Count <= 0) return;
            var toolItem = e.AddedItems[0] as DrawToolItem;
            if (toolItem == null) return;
            // This value equals what the list was just set to, so when the property's callback
            // selects the same item again the round trip ends.
            SelectedTool = toolItem.Tool;
        }

        private void WidthListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0) return;
            var widthItem = e.AddedItems[0] as DrawWidthItem;
            if (widthItem == null) return;
            // Setting the width from an item always lands exactly on an item's value, so the
            // nearest-match callback selects that same item.
            SelectedWidth = widthItem.Width;
        }

        private void ColorListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0) return;
            var colorItem = e.AddedItems[0] as DrawColorItem;
            if (colorItem == null) return;
            SelectedColor = colorItem.Color;
        }
    }

    /// <summary>
    /// List items compare by Tool alone, ignoring Source, so a lookup by value finds the item
    /// regardless of which instance is held.
    /// </summary>
    public sealed class DrawToolItem : IEquatable<DrawToolItem>
    {
        public bool Equals(DrawToolItem other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Tool == other.Tool;
        }

        public override int GetHashCode()
        {
            // The hash uses only Tool, matching Equals, so equal items hash alike.
            return Tool.GetHashCode();
        }

        public static bool operator ==(DrawToolItem left, DrawToolItem right)
        {
            // The static object.Equals handles null on either side before calling the virtual
            // Equals(object), so comparing two nulls yields true.
            return Equals(left, right);
        }

        public static bool operator !=(DrawToolItem left, DrawToolItem right)
        {
            return !Equals(left, right);
        }

        public DrawingTool Tool { get; set; }

        public ImageSource Source { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check rejects other types before the cast. Since the class is sealed,
            // it admits only this type.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DrawToolItem) obj);
        }
    }

    public sealed class DrawWidthItem : IEquatable<DrawWidthItem>
    {
        public bool Equals(DrawWidthItem other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // double.Equals treats NaN as equal to NaN, unlike ==, so two items with NaN widths
            // still compare equal and hash consistently.
            return Width.Equals(other.Width);
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode();
        }

        public static bool operator ==(DrawWidthItem left, DrawWidthItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DrawWidthItem left, DrawWidthItem right)
        {
            return !Equals(left, right);
        }

        public double Width { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // As with the tool item, the exact type check rejects other types so the cast cannot
            // fail.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DrawWidthItem) obj);
        }
    }
}
