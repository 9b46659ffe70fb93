/*
 * Adds, copies, inserts and removes cards in the card-editing dialog, and also covers its
 * printing, PDF and movie export, visibility state, page navigation and the show-and-wait flow.
 * Every insertion is anchored on SelectedCard, whose group and index come from
 * CollectionViewHelper.GroupLocationFromItem over CardSeriesView. New cards go right after it, or
 * just before it from PickFileAsync, and the new card usually becomes current. Most adders hide
 * IsVisibleControl and hold a ProcessState token while loading and inserting. Printing relies on
 * call order: OnBeginPrinting creates the renderer host, the page builders return null without it,
 * and OnEndPrinting clears it.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNia.UI.Lite;
using DravoNia.UI.DX;
using DravoNia.Series;
using DravoNia.Logging;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.Models.NoteContent;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.UI.Xaml.Data;
using System.Windows.Input;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Print;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.Views;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Resources;
using Windows.Foundation;
using QuataTix.Logic.Commands;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.Graphics.Printing;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>
    /// カード編集画面のビューモデルです。
    /// </summary>
    public sealed partial class EditDialogViewModel
        : DialogSource<EditDialogResult>, IEditDialogViewModel, IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
#region コマンド

        /// <summary>
        /// Copies a card by taking a snapshot of the template and injecting it as a memento into a
        /// fresh CardViewModel, which is loaded with the "Drawn" resource text and then placed
        /// right after the selected card. A null template returns before any UI state changes.
        /// </summary>
        private async Task CopyEditingCardAsync(CardViewModel template)
        {
            if (template == null) { return; }

            // The snapshot is taken before the controls are hidden or the new card exists, so the
            // copy reflects the template as it was when the method was called.
            var snapshot = template.TakeSnapshot();

            var message = ResourceService.Current.GetString("Drawn");
            IsVisibleControl.Value = false;
            // The process token covers the load, the insertion and the current-item move, and it
            // is released by the using block even if LoadAsync throws.
            using (ProcessState.GetProcessToken())
            {
                var card = new CardViewModel();
                card.InjectPrivateMemento(snapshot);
                await card.LoadAsync(message);

                // The single-card overload places the copy directly after the selected card inside
                // that card's view group.
                AddToCurrentSeries(card);

                // The new card becomes the current item, so the selection follows the copy.
                CardSeriesView.MoveCurrentTo(card);
            }
        }


        /// <summary>
        /// Reports an OperatingItem agent activity tagged "T3" through the app alerter. Awaiting an
        /// already completed task keeps the Task signature, so the method finishes synchronously.
        /// </summary>
        private async Task CopyEditingCard()
        {
            var age = new AgentActivity(AgentEvent.OperatingItem, "T3");
            App.Current.Alerter.Alert(AlertMessageSourceType.AgentActivity, age);
            await Task.FromResult(0);
        }

        // スライド（カード）コピー共通メソッド
        private void AddToCurrentSeries(IList<CardViewModel> adding)
        {
            // 挿入するのは一つ以上ある場合のみ
            if (adding.Count <= 0) { return; }

            // 現在編集しているカードへの参照
            CardViewModel editing = SelectedCard;
            // A list is dropped silently when no card is selected, when the selected card is not
            // found in any group, or when the source is not an ObservableCollection of groups.
            if (editing == null) { return; }

            // そのカードがどこにあるかを取得する
            GroupLocation editingLocation = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, editing);
            if (editingLocation == null) { return; }
            // GroupIndex from the view location is used directly as an index into this source
            // collection, so the code relies on the view's groups being in the same order as
            // _cardSeries.Source.
            ObservableCollection<CardGroupViewModel> groups = _cardSeries.Source as ObservableCollection<CardGroupViewModel>;
            if (groups == null) { return; }
            CardGroupViewModel editingGroup = groups[editingLocation.GroupIndex];
            // The edit-connection flag stays set while items in this group are rearranged. The
            // outer finally clears it on every exit: the folded early return, the unfolded return
            // and the UnexpectedException.
            editingGroup.IsEditConnectionSuspending = true;
            try
            {
                // 編集しているカードと正しく指しているということを確認してから挿入
                CardViewModel source = editingGroup[editingLocation.GroupItemIndex];
                // If the item at the computed position is not the selected card, the view and the
                // source disagree. The method throws instead of inserting at a wrong place.
                if (source != editing)
                {
                    // 論理的にあり得ないのでエラー扱い
                    throw new UnexpectedException();
                }
                // A folded card keeps every inserted card inside its own group. An unfolded card
                // has its group split, and the inserted cards get a new group of their own after
                // it.
                if (source.IsFolded)
                {
                    // 編集しているのが開閉点カードの場合
                    // 開閉点カードの次は存在しない場合もあるので事前に取得
                    var foldEnd = source.GetNextConnection();
                    if (foldEnd != null)
                    {
                        // 次に接続がある場合は、編集中のカードに挿入するものの先頭を接続し、
                        // 挿入するものの最後を元の「次」に接続する
                        source.TryConnectTo(adding[0], false, ConnectingOption.IgnoreConnected);
                        adding[adding.Count - 1].TryConnectTo(foldEnd.Outlet, false, ConnectingOption.IgnoreConnected);
                    }
                    else
                    {
                        // 次に接続がない場合は、編集中のカードの「次」に挿入する
                        source.TryConnectTo(adding[0], false, ConnectingOption.IgnoreConnected);
                    }

                    // UI と反映させるためにコレクションに直接挿入
                    // 次の格納するインデックスを計算
                    for (int i = 0; i < adding.Count; i++)
                    {
                        // Inserts go one by one after the editing card. With the editing card at
                        // index 1 in a group of 4 and three cards to add, the cards land at 2, 3
                        // and 4, and the old items at 2 and 3 shift to 5 and 6.
                        int insertIndex = editingLocation.GroupItemIndex + 1 + i;
                        // An append is needed when the slot equals the count. For example, with
                        // the editing card last at index 3 of 4, the first insert index is 4, so
                        // Add is used.
                        if (editingGroup.Count <= insertIndex)
                        {
                            // すべての要素より後ろに挿入
                            editingGroup.Add(adding[i]);
                        }
                        else
                        {
                            // 指定したインデックスに挿入
                            editingGroup.Insert(insertIndex, adding[i]);
                        }
                    }

                    // ここでは、すべてのグループは変更不要
                    return;
                }
                else
                {
                    // 開いているカードの場合

                    // 今編集中のカードの属する系統のうち、編集中のカードより後ろにあるものすべて
                    List<CardViewModel> row = source.EnumerateUntilEndOfGroup().Skip(1).ToList();

                    // 自分の接続情報を一時的に記録
                    var connection = source.GetNextConnection();

                    // Before this, row captured every card after source in its group, materialized
                    // with ToList so that later removals from editingGroup cannot disturb it. With
                    // a next connection, adding[0] is placed to the right of source, moved clear
                    // of overlaps and interrupted into that connection.
                    if (connection != null)
                    {
                        // 次に接続がある場合は、位置を計算して、
                        // 挿入するものの先頭をその接続に割り込ませる
                        CardFrameAutoLayout.SetDesktopPositionOnRight(source, adding[0]);
                        CardFrameAutoLayout.AvoidDesktopPosition(source, adding[0]);
                        adding[0].TryInterruptAsBelongToSourceInto(connection, true, true);
                    }
                    else
                    {
                        // 次に接続がない場合は、位置を計算して
                        // 編集中のカードに接続する
                        CardFrameAutoLayout.SetDesktopPositionOnRight(source, adding[0]);
                        // With no next connection, adding[0] is placed to the right of source and
                        // connected with ConnectingOption.Forcibly.
                        source.TryConnectTo(adding[0], false, ConnectingOption.Forcibly);
                    }

                    // 一つの系統として表示されるようにするため
                    // コレクションにコピーしたものを入れる前に
                    // 削除して新たな系統を編集中のカードが表示されている主の系統のすぐ後ろに作る

                    // 以降の要素を消す
                    if (0 < row.Count)
                    {
                        // row は、 editingGroup の一部分 (編集中のカードの次以降) のコピーです。
                        foreach (var i in row) { editingGroup.Remove(i); }

                        // The trailing cards taken out of editingGroup form a new group headed by
                        // row[0]. That group is inserted at GroupIndex + 1 while its own
                        // edit-connection flag is set, and the inner finally clears the flag.
                        var section = new CardGroupViewModel(row[0]) { IsEditConnectionSuspending = true };

                        try
                        {
                            // 系統のグループ
                            if (groups.Count <= editingLocation.GroupIndex + 1)
                            {
                                // すべての要素より後ろに挿入
                                groups.Add(section);
                            }
                            else
                            {
                                // 指定したインデックスに挿入
                                groups.Insert(editingLocation.GroupIndex + 1, section);
                            }

                            // row[0] was already given to the group constructor, so only the
                            // remaining cards are added here.
                            foreach (var i in row.Skip(1))
                            {
                                section.Add(i);
                            }
                        }
                        finally
                        {
                            // 新規に作った接続を再開する
                            section.IsEditConnectionSuspending = false;
                        }
                    }

                    // 挿入するカードの系統を作成する
                    var column = new CardGroupViewModel(adding[0]) { IsEditConnectionSuspending = true };
                    // The added cards' group is inserted at the same GroupIndex + 1, which pushes
                    // the trailing group one further. For example, groups [A, B] with A = [a0, a1,
                    // a2] and a0 selected become [A = [a0], added group, [a1, a2], B].
                    try
                    {
                        // 系統のグループ
                        if (groups.Count <= editingLocation.GroupIndex + 1)
                        {
                            // すべての要素より後ろに挿入
                            groups.Add(column);
                        }
                        else
                        {
                            // 指定したインデックスに挿入
                            groups.Insert(editingLocation.GroupIndex + 1, column);
                        }

                        // adding[0] is the constructor argument, so the loop adds only the rest,
                        // in order.
                        foreach (var i in adding.Skip(1))
                        {
                            column.Add(i);
                        }
                        // The return runs this inner finally first, clearing the new group's flag,
                        // and then the outer finally clears editingGroup's flag.
                        return;
                    }
                    finally
                    {
                        column.IsEditConnectionSuspending = false;
                    }
                }
            }
            finally
            {
                // 編集中カードを含む系統は再度再開する
                editingGroup.IsEditConnectionSuspending = false;
            }
        }

        // スライドコピー共通メソッド
        private void AddToCurrentSeries(CardViewModel card)
        {
            // Inserts one card directly into the view's group, right after the selected card,
            // without touching the source groups or splitting anything. A null card, no selection,
            // or a selection without a location leaves everything unchanged.
            if (card == null) { return; }
            CardViewModel editing = SelectedCard;
            if (editing == null) { return; }
            GroupLocation editingLocation = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, editing);
            if (editingLocation == null) { return; }
            // Layout positioning applies only when the selected card is not folded: the new card
            // goes to its right and is then moved to avoid overlap.
            if (!editing.IsFolded)
            {
                CardFrameAutoLayout.SetDesktopPositionOnRight(editing, card);
                CardFrameAutoLayout.AvoidDesktopPosition(editing, card);
            }
            ICollectionViewGroup info = (ICollectionViewGroup)CardSeriesView.CollectionGroups[editingLocation.GroupIndex];
            // Appends when the slot after the selected card is past the end. For example, with
            // GroupItemIndex 4 in a group of 5, 5 >= 5 means Add; with index 1, the card is
            // inserted at 2.
            if (editingLocation.GroupItemIndex + 1 >= info.GroupItems.Count)
            {
                info.GroupItems.Add(card);
            }
            else
            {
                info.GroupItems.Insert(editingLocation.GroupItemIndex + 1, card);
            }
            // The inserted card becomes current, so the selection follows the insertion.
            CardSeriesView.MoveCurrentTo(card);
        }

        /// <summary>
        /// 現在編集しているカードの位置に挿入する
        /// </summary>
        /// <param name="card">挿入するカード</param>
        private void InsertToCurrentSeries(CardViewModel card)
        {
            // Places the card at the selected card's own index, so the new card comes before it.
            // For example, with the editing card at 2, the new card takes 2 and the editing card
            // moves to 3.
            if (card == null) { return; }

            //現在編集しているカードへの参照
            CardViewModel editing = SelectedCard;
            if (editing == null) { return; }

            //そのカードがどこにあるかを取得する
            GroupLocation editingLocation = CollectionViewHelper.GroupLocationFromItem(CardSeriesView, editing);
            if (editingLocation == null) { return; }

            // For an unfolded card, the new card is positioned over the editing card and moved
            // clear of overlaps. A folded card gets no layout change.
            if (!editing.IsFolded)
            {
                CardFrameAutoLayout.SetDesktopPositionOnOver(editing, card);
                CardFrameAutoLayout.AvoidDesktopPosition(editing, card);
            }
            ((ICollectionViewGroup)CardSeriesView.CollectionGroups[editingLocation.GroupIndex]).GroupItems.Insert(editingLocation.GroupItemIndex, card);
            // Current is set back to the editing card, whose position shifted by one because of
            // the insertion.
            CardSeriesView.MoveCurrentTo(editing);
        }

        /// <summary>
        /// Only opens the map view's position picker, with no cancellation, and creates no card
        /// itself. CaptureMapCardAsync below is what turns a map capture into a card.
        /// </summary>
        private async Task AddMapCardAsync()
        {
            var mapView = Resolver.Resolve<IMapView>();
            await mapView.PickPosition_CallByFoundationAsync(CancellationToken.None);
        }

        /// <summary>
        /// Webページのカードの追加
        /// </summary>
        private async Task AddWebCardAsync()
        {
            // Only opens the web capture view, with no cancellation. CaptureWebCardAsync below
            // builds the card from a web capture.
            var capture = Resolver.Resolve<IWebViewCapture>();
            await capture.Open_CallByFoundationAsync(CancellationToken.None);
        }
        
        /// <summary>
        /// 描画カードの追加
        /// </summary>
        /// <returns></returns>
        private async Task AddDrawnCardAsync()
        {
            // The activity is logged as "T2" before the card is built. The drawing scene is
            // created as content-editable and disposed as soon as LoadAsync completes, so it lives
            // only for the load.
            var age = new AgentActivity(AgentEvent.OperatingItem, "T2");
            Analytics.Current.Info("OperatingItem", age);
            var message = ResourceService.Current.GetString("Drawn");
            IsVisibleControl.Value = false;
            using (ProcessState.GetProcessToken())
            {
                var card = new CardViewModel();
                using (var scene = new DrawingScene { IsContentEditable = true })
                {
                    await card.LoadAsync(message, scene);
                }

                AddToCurrentSeries(card);

                CardSeriesView.MoveCurrentTo(card);
            }
        }

        /// <summary>
        /// タイトルのカードの追加
        /// </summary>
        /// <returns></returns>
        private async Task AddTitleCardAsync()
        {
            // The activity is logged as "T1". The title card is loaded from the "Title" resource
            // text and then placed after the selected card under the process token.
            var age = new AgentActivity(AgentEvent.OperatingItem, "T1");
            Analytics.Current.Info("OperatingItem", age);
            var message = ResourceService.Current.GetString("Title");
            IsVisibleControl.Value = false;
            using (ProcessState.GetProcessToken())
            {
                var card = new CardViewModel();
                await card.LoadTitleAsync(message);
                AddToCurrentSeries(card);
                CardSeriesView.MoveCurrentTo(card);
            }
        }

        private async Task PickFileAsync()
        {
            // The page passed on is one past the current position; for example, position 2 gives
            // page 3. A null result from AddContentAsync means nothing is inserted.
            var page = CardSeriesView.CurrentPosition + 1;
            var card = await App.Current.AddContentAsync(_userSessionService.SignedInUser.TargetNoteInformation, page, false);
            if (card == null) { return; }
            
            // The picked card goes before the selected card through InsertToCurrentSeries, and it
            // then becomes current.
            InsertToCurrentSeries(card);
            CardSeriesView.MoveCurrentTo(card);
        }

        private async Task CaptureAsync()
        {
            IsVisibleControl.Value = false;
            using (ProcessState.GetProcessToken())
            {
                var capture = Resolver.Resolve<ICapture>();
                var bitmap = await capture.Capture_CallByFoundationAsync();

                // A null bitmap returns inside the using block, so the process token is still
                // released and no card is created.
                if (bitmap == null) { return; }

                var card = new CardViewModel();
                await card.LoadImageAsync(bitmap);

                AddToCurrentSeries(card);
                CardSeriesView.MoveCurrentTo(card);
            }
        }

        /// <summary>
        /// カードの削除
        /// </summary>
        private async Task RemoveSelectedCardAsync()
        {
            // The confirmation runs first. A declined dialog returns before the selection or the
            // collection is touched.
            var confirmation = await ShowConfirmationDialogAsync("RemoveCard");
            if (!confirmation)
            {
                return;
            }

            using (ProcessState.GetProcessToken())
            {
                var age = new AgentActivity(AgentEvent.OperatingItem, "O2");
                Analytics.Current.Info("OperatingItem", age);
                var card = SelectedCard;

                // Index and count are read before the selection moves. When the index is 1 or
                // more, the current item steps back one. When the only card is at index 0, current
                // becomes null. When index 0 has others after it, the selection is left as is.
                int index = CardSeriesView.CurrentPosition;
                int count = ((ICollection<object>)CardSeriesView).Count;
                if (1 <= index)
                {
                    // 選択対象を一枚前に戻す
                    CardSeriesView.MoveCurrentToPrevious();
                }
                else if (index == 0 && count <= 1)
                {
                    // 選択対象がない
                    CardSeriesView.MoveCurrentTo(null);
                }

                // When at most one card exists, nothing is removed. The card is paused and the
                // dialog Result is set with an ICardWriter instead.
                if (count <= 1)
                {
                    card.Pause();
                    base.Result = new EditDialogResult(Resolver.Resolve<ICardWriter>());
                    return;
                }

                card.Pause();
                // The selected card is paused first, and the connection group holding it is then
                // looked up. A card with no group ends the removal here.
                var group = CollectionViewHelper.ConnectionGroupFromItem(CardSeriesView, card);
                if (group == null) { return; }
                
                // A group with no second element counts as single, and the whole group is removed
                // from the source collection.
                var isSingle = group.Skip(1).FirstOrDefault() == null;
                if (isSingle)
                {
                    ((ObservableCollection<CardGroupViewModel>)_cardSeries.Source).Remove(group);
                    return;
                }

                // Every card in the multi-card group is paused before its connections change.
                foreach (var c in group) { c.Pause(); }

                var previous = group.GetPreviousConnection();
                var next = group.GetNextConnection();

                // With a previous connection, the card is disconnected from it, and if a next
                // connection exists, its Main card is interrupted into the previous one to close
                // the gap. With no previous connection, only the link to next is cut.
                if (previous != null)
                {
                    card.TryDisconnectWith(previous);

                    if (next != null)
                    {
                        next.Main.TryInterruptAsBelongToSourceInto(previous);
                    }
                    return;
                }

                if (next != null)
                {
                    card.TryDisconnectWith(next);
                }
            }
        }

        /// <summary>
        /// 選択中のカードをコピーするコマンド
        /// </summary>
        public ICommand CopySelectedCardCommand { get; }

        /// <summary>
        /// カードの系列をコピーするコマンド
        /// </summary>
        public ICommand CopyCardSeriesCommand { get; }

        /// <summary>
        /// 編集中のカードをコピーするコマンド
        /// </summary>
        public ICommand CopyEditingCardCommand { get; }

        /// <summary>
        /// カメラで撮影したカードを追加するコマンド
        /// </summary>
        public ICommand CameraCommand { get; }

        /// <summary>
        /// タイトルのカードを追加するコマンド
        /// </summary>
        public ICommand AddTitleCardCommand { get; }

        /// <summary>
        /// 描画カードを追加するコマンド
        /// </summary>
        public ICommand AddDrawnCardCommand { get; }

        /// <summary>
        /// Webページのカードを追加するコマンド
        /// </summary>
        public ICommand AddWebCardCommand { get; }

        /// <summary>
        /// 地図のカードを追加するコマンド
        /// </summary>
        public ICommand AddMapCardCommand { get; }

        /// <summary>
        /// ファイルからカードを追加するコマンド
        /// </summary>
        public ICommand PickFileCommand { get; }

        /// <summary>
        /// 選択中のカードを削除するコマンド
        /// </summary>
        public ICommand RemoveSelectedCardCommand { get; }

#endregion

#region ダイアログ状態

        /// <summary>
        /// 画面の状態
        /// </summary>
        public ProcessState SubDialogState { get; }

        /// <summary>
        /// 画面共有状態の取得
        /// </summary>
        public BooleanViewModel IsScreenSharing
        {
            get
            {
                return _isScreenSharing;
            }
        }

        /// <summary>
        /// 画面共有状態を切り替えるためのコマンドを取得します。
        /// </summary>
        public ICommand ToggleScreenSharingCommand { get; }

        /// <summary>
        /// Read on every get from the signed-in user's personal user. No change notification is
        /// raised for it here.
        /// </summary>
        public Role CurrentRole
        {
            get
            {
                return _userSessionService.SignedInUser.PersonalUser.Role;
            }
        }

        public IServerCapabilitiesViewModel ServerCapabilities { get; }

        /// <summary>
        /// Delegates to the screen-sharing status view model. No change notification is raised from
        /// this class for it.
        /// </summary>
        public ScreenSharingSyncState ScreenSharingSyncState
        {
            get
            {
                return _screenSharingStatusViewViewModel.SyncState;
            }
        }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel
        {
            get
            {
                return _screenSharingStatusViewViewModel;
            }
        }

#endregion

#region 印刷

        /// <summary>
        /// Creates the renderer host that both page builders require. Until this runs, and after
        /// OnEndPrinting, they return null.
        /// </summary>
        public void OnBeginPrinting()
        {
            _printingImgeRendererHost = new DXImageRendererHost();
        }

        public PrintTargetInformaion QueryTargetInformation()
        {
            // The count comes from LINQ Count(), which enumerates the view. It is returned with
            // the current position.
            var count = CardSeriesView.Count();
            var current = CardSeriesView.CurrentPosition;
            return new PrintTargetInformaion(count, current);
        }

        /// <summary>
        /// Finds the card by PageNumber, not by view position, so a page number with no matching
        /// card yields null. The imageable area is copied into a Rect, the card renders into a
        /// PdfGraphics with the group's printing-allowed flag, and the image is returned in a
        /// Canvas of that size.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            if (_printingImgeRendererHost == null)
            {
                return null;
            }

            var card = this.CardSeriesView.Cast<CardViewModel>().FirstOrDefault(c => c.PageNumber == page);
            if (card == null)
            {
                return null;
            }

            var rect = new Rect(desc.ImageableRect.X, desc.ImageableRect.Y, desc.ImageableRect.Width, desc.ImageableRect.Height);
            var data = await card.CreatePdfPageDataAsync(
                rect, _printingImgeRendererHost, isContentLayoutAdjusting, _userSessionService.SignedInUser.TargetNoteInformation.Specification.Group.Title.IsPrintingAllowed);
            var graph = new PdfGraphics();
            data.WriteOnCreatePdfPageComplete(graph);

            return new Canvas
            {
                Width = rect.Width,
                Height = rect.Height,
                Children = { new Image { Source = graph.Image } },
            };
        }

        /// <summary>
        /// Builds the printed page exactly as the preview does: it matches on PageNumber, renders
        /// through the shared host and wraps the image in a canvas the size of the imageable area.
        /// </summary>
        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            if (_printingImgeRendererHost == null)
            {
                return null;
            }

            var card = this.CardSeriesView.Cast<CardViewModel>().FirstOrDefault(c => c.PageNumber == page);
            if (card == null)
            {
                return null;
            }

            var rect = new Rect(desc.ImageableRect.X, desc.ImageableRect.Y, desc.ImageableRect.Width, desc.ImageableRect.Height);
            var data = await card.CreatePdfPageDataAsync(
                rect, _printingImgeRendererHost, isContentLayoutAdjusting, _userSessionService.SignedInUser.TargetNoteInformation.Specification.Group.Title.IsPrintingAllowed);
            var graph = new PdfGraphics();
            data.WriteOnCreatePdfPageComplete(graph);
            return new Canvas
            {
                Width = rect.Width,
                Height = rect.Height,
                Children = { new Image { Source = graph.Image } },
            };
        }

        public void OnEndPrinting()
        {
            // Clearing the host makes any later page request return null until printing begins
            // again.
            _printingImgeRendererHost = null;
        }

        private void OnPrintEvent(PrintTaskEventPayload payload)
        {
            // Only the Previewing state acts: the selected card, if any, is paused and the
            // controls are shown again. Every other state is ignored.
            if (payload.State == PrintTaskState.Previewing)
            {
                var card = SelectedCard;
                if (card != null)
                {
                    card.Pause();
                    IsVisibleControl.Value = true;
                }
            }
        }

        private async Task PrintAsync()
        {
            var age = new AgentActivity(AgentEvent.OperatingItem, "M7");
            Analytics.Current.Info("OperatingItem", age);
            // Logs "M7" and then opens the Windows print UI, which calls back into the
            // IPrintCallback members of this class.
            await PrintManager.ShowPrintUIAsync();
        }

        /// <summary>
        /// 印刷コマンド
        /// </summary>
        public ICommand PrintCommand { get; }

        /// <summary>
        /// エクスポート アニメーション用（待ち）ダイアログ ビュー モデル
        /// </summary>
        public IWaitingDialogViewModel ExportProgressDialog
        {
            get { return _exportProgressDialog; }
            private set { SetProperty(ref _exportProgressDialog, value); }
        }

        /// <summary>
        /// Builds an export progress model over the cards in the view and publishes its view model
        /// through ExportProgressDialog, so bound UI can show it. It raises a storage alert with
        /// the chosen name and then saves through PdfPrintHelper using this instance as the print
        /// source. The dialog property is cleared after a normal return.
        /// </summary>
        private async Task<StorageFile> SaveAsPdfAsync(string name)
        {
            var targetCards = this.CardSeriesView.OfType<CardViewModel>();
            var model = this.App.Container.Resolve<IExportProgressDialogModel>(new Type[] { typeof(IExportItemCollection<CardViewModel>) }, new Object[] { new ExportItemCollection<CardViewModel>(targetCards) });
            var viewModel = this.ExportProgressDialog = this.Resolver.Resolve<IExportProgressDialogViewModel>(new Object[] { model });
            this.App.Alerter.Alert(AlertMessageSourceType.StorageEvent, Tuple.Create(_userSessionService.SignedInUser.TargetNoteInformation, (Object)name));
            var ret = await PdfPrintHelper.SaveAsPdfAsync(this, name);
            this.ExportProgressDialog = null;
            return ret;
        }

        private async Task SaveAsPdfAsync()
        {
            var age = new AgentActivity(AgentEvent.OperatingItem, "M5");
            Analytics.Current.Info("OperatingItem", age);
            var service = Resolver.Resolve<IContentService>();
            var name = await service.GetNameFromNoteAsync(_userSessionService.SignedInUser.TargetNoteInformation, Catalogs.NoteExtension.Pdf);
            // A null or empty name means the user chose no target, so nothing is saved.
            if (String.IsNullOrEmpty(name)) { return; }

            // The dialog is disabled only around the save, and it is re-enabled before the result
            // is checked.
            this.IsEnabled = false;
            var file = await SaveAsPdfAsync(name);
            this.IsEnabled = true;

            if (file == null) { return; }
            // A second storage alert, this time with the saved file's actual name, follows only a
            // successful save.
            App.Current.Alerter.Alert(AlertMessageSourceType.StorageEvent, Tuple.Create(_userSessionService.SignedInUser.TargetNoteInformation, (Object)file.Name));
        }

        /// <summary>
        /// PDFへ保存コマンド
        /// </summary>
        public ICommand SaveAsPdfCommand { get; }

        private async Task SaveAsMovieAsync()
        {
            var service = Resolver.Resolve<IContentService>();
            var name = await service.GetNameFromNoteAsync(_userSessionService.SignedInUser.TargetNoteInformation, Catalogs.NoteExtension.Wmv);
            // Only a null name stops the export here.
            if (name == null) { return; }

            var cards = this.CardSeriesView.OfType<CardViewModel>();
            var model = new SaveAsMovieDialogModel(this.App.Container.Resolve<ISaveAsMovieItemCollection>(new Type[] { typeof(IExportItemCollection<CardViewModel>) }, new Object[] { new ExportItemCollection<CardViewModel>(cards) }), name);
            var viewModel = this.Resolver.Resolve<ISaveAsMovieDialogViewModel>(new Object[] { model });

            // The movie dialog view model is resolved with a model over the view's cards and the
            // chosen name. A null result or a null file name means nothing was saved, so no alert
            // is raised.
            var ret = await viewModel.GetResultAsync();
            if (ret == null || ret.FileName == null) { return; }
            App.Current.Alerter.Alert(AlertMessageSourceType.StorageEvent, Tuple.Create(_userSessionService.SignedInUser.TargetNoteInformation, (Object)ret.FileName));
        }

        /// <summary>
        /// 動画へ保存コマンド
        /// </summary>
        public ICommand SaveAsMovieCommand { get; }

#endregion

#region 表示

        /// <summary>
        /// サイズ
        /// </summary>
        public Size ContentSize
        {
            get
            {
                var card = SelectedCard;
                // With no selected card, the size is Size.Empty.
                if (card == null) { return Size.Empty; }
                return card.ContentSize;
            }
        }

        /// <summary>
        /// 表示状態の通知を受け取る
        /// </summary>
        public async void NotifyVisibleState(VisibleState state, Boolean isClipped)
        {
            // A Visible notice always sets the state to Visible. A Hidden notice sets Hidden only
            // from Visible and then always calls OnCompleted. Any other state is ignored.
            if (state == VisibleState.Visible)
            {
                VisibleState = VisibleState.Visible;
                return;
            }

            if (state == VisibleState.Hidden)
            {
                if (VisibleState == VisibleState.Visible)
                {
                    VisibleState = VisibleState.Hidden;
                }

                OnCompleted();
            }
        }

        /// <summary>
        /// 状態
        /// </summary>
        private VisibleState VisibleState
        {
            get { return _visibleState; }
            set
            {
                // SetProperty reports a change only when the value differs, so IsShown and
                // IsVisible are notified only on real transitions.
                if (SetProperty(ref _visibleState, value))
                {
                    OnPropertyChanged("IsShown");
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// IsShown is true only in the Visible state, while IsVisible is true in every state except
        /// Hidden.
        /// </summary>
        public Boolean IsShown { get { return _visibleState == VisibleState.Visible; } }

        public Boolean IsVisible { get { return _visibleState != VisibleState.Hidden; } }

        public Rect GetScreenRect()
        {
            // Returns Rect.Empty when no screen-rect provider or selected card exists. Otherwise
            // it passes the transition scale, the pivot and the negated IsEnabled to the provider.
            if (_knownCardScreenRect == null) { return Rect.Empty; }
            var card = SelectedCard;
            if (card == null) { return Rect.Empty; }
            return _knownCardScreenRect.GetScreenRect(card, _transitionScaleX, _transitionScaleY, _transitionPivot, !IsEnabled);
        }

        public ICommand GoBackForPinchOutCommad { get; }

#endregion

#region 内部処理

        /// <summary>
        /// Logs "O3", loads the resource text and hides the controls. It then turns each literal
        /// backslash-n pair into a real newline, so a resource text of A\nB shows on two lines.
        /// </summary>
        private async Task<Boolean> ShowConfirmationDialogAsync(String resourceId)
        {
            var age = new AgentActivity(AgentEvent.OperatingItem, "O3");
            Analytics.Current.Info("OperatingItem", age);
            var message = ResourceService.Current.GetString(resourceId);
            IsVisibleControl.Value = false;
            message = message.Replace(@"\n", Environment.NewLine);
            bool result = await CommonDialogFactory.Current.ShowConfirmationDialogAsync(message);
            return result;
        }
#endregion

#region ページ移動

        /// <summary>
        /// 次のページと移動可能かどうか
        /// </summary>
        public Boolean CanMoveNext
        {
            get
            {
                if (CardSeriesView == null) { return false; }
                // For example, with 5 cards and position 4, 1 + 4 >= 5 gives false. With no
                // current item (position -1), 0 < 5 allows a move to the first card.
                if (1 + CardSeriesView.CurrentPosition >= CardSeriesView.Count()) { return false; }
                return true;
            }
        }

        /// <summary>
        /// 次のページに移動する
        /// </summary>
        private void MoveNext()
        {
            if (CardSeriesView == null) { return; }
            // Uses the same bound as CanMoveNext, so an out-of-range step is ignored rather than
            // attempted.
            int index = 1 + CardSeriesView.CurrentPosition;
            if (index >= CardSeriesView.Count()) { return; }
            CardSeriesView.MoveCurrentToPosition(index);
        }

        /// <summary>
        /// 次のページに移動するコマンド
        /// </summary>
        public ICommand MoveNextCommand { get; }

        /// <summary>
        /// 前のページに移動可能かどうか
        /// </summary>
        public Boolean CanMovePrev
        {
            get
            {
                if (CardSeriesView == null) { return false; }
                // At position 0 the target would be -1, so moving back is refused.
                if (CardSeriesView.CurrentPosition - 1 < 0) { return false; }
                return true;
            }
        }

        /// <summary>
        /// 前のページに移動する
        /// </summary>
        private void MovePrev()
        {
            if (CardSeriesView == null) { return; }
            // Uses the same lower bound as CanMovePrev, so no move is made from the first card.
            int index = CardSeriesView.CurrentPosition - 1;
            if (index < 0) { return; }
            CardSeriesView.MoveCurrentToPosition(index);
        }

        /// <summary>
        /// 前のページに移動する
        /// </summary>
        public ICommand MovePrevCommand { get; }

#endregion

#region 表示と取り込み


        private async Task<EditDialogResult> ShowAndWaitResultAsync(CancellationToken cancellationToken)
        {
            // The echo lives until the result arrives and the modal has closed it, then it is
            // disposed when the using block ends.
            using (var echo = await ScreenSharingModule.CreateEchoAsync(this.App.PresenterFactory))
            {
                // The state is set to Visible before the modal appears, which raises IsShown and
                // IsVisible.
                VisibleState = VisibleState.Visible;

                // The modal task is not awaited directly. Its continuation closes the echo and marks the
                // screen hidden once the modal ends, while the result comes from GetResultAsync.
                var closing = this.ShowAsModalDialogAsync().ContinueWith(async (tsk) =>
                {
                    await echo.CloseAsync();
                    VisibleState = VisibleState.Hidden;
                }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();

                var result = await base.GetResultAsync(cancellationToken);
                // Awaiting closing after the result means the method returns only once the echo is
                // closed and the screen is marked hidden. If GetResultAsync throws, closing is not
                // awaited, and the using block still disposes the echo.
                await closing;

                return result;
            }
        }

        /// <summary>
        /// Captures the given map view with the caller's token and follows the same path as
        /// CaptureAsync: a null bitmap adds nothing, while an image becomes a card placed after the
        /// selection and made current.
        /// </summary>
        private async Task CaptureMapCardAsync(IMapView view, CancellationToken token)
        {
            IsVisibleControl.Value = false;
            using (ProcessState.GetProcessToken())
            {
                var bitmap = await view.Capture_CallByFoundationAsync(token);
                if (bitmap == null) { return; }

                var card = new CardViewModel();
                await card.LoadImageAsync(bitmap);

                AddToCurrentSeries(card);
                CardSeriesView.MoveCurrentTo(card);
            }
        }

        /// <summary>
        /// Works like CaptureMapCardAsync, but the bitmap comes from the web view capture. A null
        /// capture leaves the series unchanged, and the token is still released.
        /// </summary>
        private async Task CaptureWebCardAsync(IWebViewCapture capture, CancellationToken token)
        {
            IsVisibleControl.Value = false;
            using (ProcessState.GetProcessToken())
            {
                var bitmap = await capture.Capture_CallByFoundationAsync(token);
                if (bitmap == null) { return; }

                var card = new CardViewModel();
                await card.LoadImageAsync(bitmap);

                AddToCurrentSeries(card);
                CardSeriesView.MoveCurrentTo(card);
            }
        }
#endregion
    }
}
