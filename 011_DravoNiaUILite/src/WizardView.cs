/*
 * Shows one page at a time from its items and animates between pages when the index changes. The
 * active index comes from SelectedIndex at run time and from DesignTimeIndex in the designer, and
 * each property's callback ignores the other mode, so exactly one of them drives
 * UpdateDisplayItem. Container preparation and clearing keep a list of realized containers, select
 * the first page once any exists and reset to -1 when none remain. UpdateDisplayItem compares the
 * last shown index with the active one and tells each WizardViewItem to show, hide or play an
 * enter or leave animation whose direction depends on which index is larger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "XAML で利用するため、インスタンスは後から動的に作られます")]
    public sealed class WizardView : ItemsControl
    {
        #region Animation State (attached property)

        /// <summary>
        /// Read by UpdateDisplayItem to choose instant Show and Hide over the directional
        /// animations; JumpAt turns it on only for the length of one index change.
        /// </summary>
        public static readonly DependencyProperty IsAnimationSuspendedProperty = DependencyProperty.Register(
            "IsAnimationSuspended", typeof(Boolean), typeof(WizardView), new PropertyMetadata(default(Boolean)));

        public Boolean IsAnimationSuspended
        {
            get { return (Boolean)GetValue(IsAnimationSuspendedProperty); }
            set { SetValue(IsAnimationSuspendedProperty, value); }
        }

        public static readonly DependencyProperty IsWizardHeaderProperty = DependencyProperty.Register(
            "IsWizardHeader", typeof(Boolean), typeof(WizardView), new PropertyMetadata(default(Boolean)));

        public Boolean IsWizardHeader
        {
            get { return (Boolean)GetValue(IsWizardHeaderProperty); }
            set { SetValue(IsWizardHeaderProperty, value); }
        }

        /// <summary>
        /// Rectangle at the origin with the last arranged size, rewritten on every arrange pass.
        /// </summary>
        public static readonly DependencyProperty ClipRectProperty = DependencyProperty.Register(
            "ClipRect", typeof(Rect), typeof(WizardView), new PropertyMetadata(default(Rect)));

        public Rect ClipRect
        {
            get { return (Rect)GetValue(ClipRectProperty); }
            private set { SetValue(ClipRectProperty, value); }
        }
        #endregion

        #region Index State (attached property)

        /// <summary>
        /// Defaults to -1, meaning no page; the first prepared container moves it to 0.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(Int32), typeof(WizardView), new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));

        public Int32 SelectedIndex
        {
            get { return (Int32)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Works because the change callback runs UpdateDisplayItem synchronously inside the
        /// SelectedIndex setter while the flag is still set, so the new page appears without
        /// animation; the finally block restores the flag even if that update throws. Setting the
        /// index it already has raises no callback and changes nothing.
        /// </summary>
        public void JumpAt(Int32 index)
        {
            this.IsAnimationSuspended = true;
            try
            {
                this.SelectedIndex = index;
            }
            finally
            {
                this.IsAnimationSuspended = false;
            }
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // At design time DesignTimeIndex drives the display instead, so run-time index changes
            // are ignored there.
            if (DesignMode.DesignModeEnabled) { return; }
            WizardView item = d as WizardView;
            if (item == null) { return; }
            item.UpdateDisplayItem();
        }

        public static readonly DependencyProperty DesignTimeIndexProperty = DependencyProperty.Register(
            "DesignTimeIndex", typeof(Int32), typeof(WizardView), new PropertyMetadata(-1, OnDesignTimeIndexPropertyChanged));

        public Int32 DesignTimeIndex
        {
            get { return (Int32)GetValue(DesignTimeIndexProperty); }
            set { SetValue(DesignTimeIndexProperty, value); }
        }

        private static void OnDesignTimeIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignMode.DesignModeEnabled == false) { return; }
            WizardView item = d as WizardView;
            if (item == null) { return; }
            item.UpdateDisplayItem();
        }

        /// <summary>
        /// Lets container code read and write the current index regardless of mode; writing a
        /// different value raises the matching property's callback and so runs UpdateDisplayItem.
        /// </summary>
        internal Int32 ActiveIndex
        {
            get { return DesignMode.DesignModeEnabled ? this.DesignTimeIndex : this.SelectedIndex; }
            private set
            {
                if (DesignMode.DesignModeEnabled)
                {
                    DesignTimeIndex = value;
                }
                else
                {
                    this.SelectedIndex = value;
                }
            }
        }
        #endregion

        #region Constructor
        public WizardView()
        {
            DefaultStyleKey = typeof(WizardView);
            _displayIndex = -1;
            _containers = new List<object>();
        }
        #endregion

        #region Method

        /// <summary>
        /// Containers prepared so far; their count is compared with Items.Count to tell when every
        /// item has a container.
        /// </summary>
        private readonly List<object> _containers;
        /// <summary>
        /// The first Items collection seen, kept to spot a replaced collection.
        /// </summary>
        private ItemCollection _itemsCache;
        /// <summary>
        /// Index of the page last shown or animated in, or -1 when none is shown; UpdateDisplayItem
        /// treats it as the outgoing page.
        /// </summary>
        private Int32 _displayIndex;

        protected override void OnItemsChanged(Object e)
        {
            if (_itemsCache == null)
            {
                _itemsCache = this.Items;
            }
            else if (_itemsCache != this.Items)
            {
                // When Items refers to a different collection than the first one seen, the
                // recorded containers belong to the old items and are dropped, so the count
                // comparison starts over.
                _containers.Clear();
            }
            base.OnItemsChanged(e);
        }

        protected override Boolean IsItemItsOwnContainerOverride(Object item)
        {
            // Items that are already WizardViewItem instances serve as their own containers;
            // anything else gets a new WizardViewItem.
            return item is WizardViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WizardViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, Object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // 要素が新たに割り当てられるのは、Items にアイテムが追加されたとき
            _containers.Add(element);

            // The first prepared container moves the index from -1 to 0, which already runs
            // UpdateDisplayItem through the property callback.
            if (this.ActiveIndex < 0)
            {
                this.ActiveIndex = 0;
            }

            // 全アイテムにコンテナーが割り当てられたのを確認したら、選択中のアイテムを表示状態にする
            if (this.Items != null && _containers.Count == this.Items.Count)
            {
                this.UpdateDisplayItem();
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, Object item)
        {
            base.ClearContainerForItemOverride(element, item);

            // 要素との紐付けが解除されるのは、Items からアイテムが削除されたとき
            _containers.Remove(element);

            // With no containers left the index returns to -1, and its callback hides whatever
            // page was still shown.
            if (_containers.Count <= 0)
            {
                this.ActiveIndex = -1;
            }
        }

        private void UpdateDisplayItem()
        {
            // 要素が無い時は何もしない
            if (this.Items == null)
            {
                _displayIndex = -1;
                return;
            }

            Int32 oldIndex = _displayIndex;
            Int32 newIndex = this.ActiveIndex;

            // 古いのと新しいの以外は非表示にする
            for (Int32 i = 0; i < this.Items.Count; i++)
            {
                // The outgoing and incoming pages are skipped here because the branches below
                // decide their states, possibly as animations.
                if (i == oldIndex || i == newIndex)
                {
                    continue;
                }
                // コンテナーが未割り当ての場合は null の可能性あり
                WizardViewItem isc = this.ContainerFromIndex(i) as WizardViewItem;
                if (isc != null)
                {
                    isc.Hide();
                }
            }

            // 新に選択中要素なし = データソース未認識 or 要素無し
            if (newIndex < 0)
            {
                // 表示状態だった古い要素があれば非表示にする
                if (oldIndex >= 0)
                {
                    WizardViewItem oldIsc = this.ContainerFromIndex(oldIndex) as WizardViewItem;
                    if (oldIsc != null)
                    {
                        oldIsc.Hide();
                    }
                }
                _displayIndex = -1;
                return;
            }
            // 新に選択中要素が割り当てられたが、表示中の要素はなし = 一番最初の表示
            else if (oldIndex < 0)
            {
                WizardViewItem newIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                if (newIsc != null)
                {
                    newIsc.Show();
                }
                _displayIndex = newIndex;
            }
            // アニメーション停止中
            else if (this.IsAnimationSuspended)
            {
                // With animation suspended, moving to another page shows the new one and hides the
                // old one at once, with no transition.
                if (oldIndex == newIndex)
                {
                    WizardViewItem sameIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                    if (sameIsc != null)
                    {
                        sameIsc.Show();
                    }
                }
                else
                {
                    WizardViewItem newIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                    if (newIsc != null)
                    {
                        newIsc.Show();
                    }
                    WizardViewItem oldIsc = this.ContainerFromIndex(oldIndex) as WizardViewItem;
                    if (oldIsc != null)
                    {
                        oldIsc.Hide();
                    }
                }
                _displayIndex = newIndex;
            }
            // 旧が新より大きい: 新しい要素が下から現れ、古い要素が上に去る
            else if (oldIndex > newIndex)
            {
                // For example, moving from index 2 back to 0 runs EnterUnder on page 0 and
                // LeaveOver on page 2.
                WizardViewItem newIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                if (newIsc != null)
                {
                    newIsc.EnterUnder();
                }
                WizardViewItem oldIsc = this.ContainerFromIndex(oldIndex) as WizardViewItem;
                if (oldIsc != null)
                {
                    oldIsc.LeaveOver();
                }
            }
            // 旧が新より小さい: 新しい要素が上から現れ、古い要素が奥に引っ込む
            else if (oldIndex < newIndex)
            {
                // For example, moving from 0 to 2 runs EnterOver on page 2 and LeaveUnder on page
                // 0.
                WizardViewItem newIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                if (newIsc != null)
                {
                    newIsc.EnterOver();
                }
                WizardViewItem oldIsc = this.ContainerFromIndex(oldIndex) as WizardViewItem;
                if (oldIsc != null)
                {
                    oldIsc.LeaveUnder();
                }
            }
            // 同じ箇所に移動した = 更新
            else
            {
                // Reached when the index is unchanged and animation is not suspended, such as the
                // refresh after all containers are prepared; the page is simply shown.
                WizardViewItem newIsc = this.ContainerFromIndex(newIndex) as WizardViewItem;
                if (newIsc != null)
                {
                    newIsc.Show();
                }
            }
            // Recorded for every branch that did not return, so the next call treats this page as
            // the outgoing one.
            _displayIndex = newIndex;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = base.ArrangeOverride(finalSize);
            // For example, an arranged size of 400 by 300 gives Rect(0, 0, 400, 300).
            this.ClipRect = new Rect(0, 0, size.Width, size.Height);
            return size;
        }
        #endregion
    }
}
