/*
 * Adds a new title, map, web page or hand-drawn card to the edit screen's current series. Each
 * method runs only when a card is selected and a series view exists. It asks the note session view
 * model to create the card, adds the result to the current series with AddToCurrentSeries, then
 * awaits SaveDirtyAsync. Only the title card method copies styling, taken from an existing title
 * card.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Cards;

using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.Edit
{
    //
    // ●ビューモデル：編集画面
    //
    // 責務：
    // モデル化されていないUI機能全般。ノートやスキームなどの取り扱い。
    // カード単体、連続しているカードのリストの操作は「CardViewModel」。
    // カードのシリーズ管理（位置情報・選択情報・未知のプロパティ）は「SeriesController」。
    //

    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>
        , IEditDialogViewModel, IZoomInOutDialogSource, IPrintCallback
    {
        //
        // ここから編集ボタン。
        //

        #region タイトルセル
        public async Task AddTitleCardToBottomAsync()
        {
            // If either guard fails, the method returns without creating a card or saving
            // anything.
            if (this.SelectedCard != null)
            {
                if (this.CardSeriesView != null)
                {
                    // Walks from the selected card with EnumerateUntilTopOfSeries and keeps the
                    // first TitleCardViewModel it meets, so the new title card is styled like that
                    // one.
                    var titleCard = (this.SelectedCard.EnumerateUntilTopOfSeries().FirstOrDefault(entry => entry is TitleCardViewModel)) as TitleCardViewModel;
                    CardViewModel addition;

                    if (null != titleCard)
                    {
                        // Passes on the found card's background and its title gadget's foreground,
                        // text alignment, vertical alignment and font size.
                        addition = await
                            this._noteSessionViewModel.AddTitleCardAsync(
                                titleCard.Background
                                , titleCard.TitleGadget.Foreground
                                , titleCard.TitleGadget.TextAlignment
                                , titleCard.TitleGadget.VerticalAlignment
                                , titleCard.TitleGadget.FontSize);
                    }
                    else
                    {
                        // No title card was found in that walk, so the card is created with the
                        // overload that takes no styling.
                        addition = await this._noteSessionViewModel.AddTitleCardAsync();
                    }

                    // The card is added to the series before saving, so the save that follows
                    // includes it.
                    this.AddToCurrentSeries(addition);

                    await this.SaveDirtyAsync();
                }
            }
        }
        #endregion

        #region マップセル
        /// <summary>
        /// マップセルを追加する。
        /// </summary>
        public async Task AddMapCardToBottomAsync()
        {
            if (this.SelectedCard != null)
            {
                if (this.CardSeriesView != null)
                {
                    // Same guard, add and save order as the title card path, but with no styling
                    // to copy.
                    var addition = await this._noteSessionViewModel.AddMapCardAsync();

                    this.AddToCurrentSeries(addition);

                    await this.SaveDirtyAsync();
                }
            }
        }
        #endregion

        #region ウェブページセル
        /// <summary>
        /// ウェブページセルを追加する。
        /// </summary>
        public async Task AddWebPageCardToBottomAsync()
        {
            if (this.SelectedCard != null)
            {
                if (this.CardSeriesView != null)
                {
                    var addition = await this._noteSessionViewModel.AddWebPageCardAsync();

                    this.AddToCurrentSeries(addition);

                    await this.SaveDirtyAsync();
                }
            }
        }
        #endregion

        #region 手描きセル
        /// <summary>
        /// 手描きセルを追加する。
        /// </summary>
        public async Task AddDrawnCardToBottomAsync()
        {
            if (this.SelectedCard != null)
            {
                if (this.CardSeriesView != null)
                {
                    // Passes null as the only argument to AddDrawnCardAsync.
                    var addition = await this._noteSessionViewModel.AddDrawnCardAsync(null);

                    this.AddToCurrentSeries(addition);

                    await this.SaveDirtyAsync();
                }
            }
        }
        #endregion
    }
}
