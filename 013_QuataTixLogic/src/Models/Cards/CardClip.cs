using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Collections.ObjectModel;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// Represents a clip of cards.
    /// </summary>
    public sealed class CardClip : Collection<ICard>
    {

        #region Private Fields

        private readonly IDictionary<Guid, ICard> _index;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="QuataTix.Logic.Models.Cards.CardClip"/> class.
        /// </summary>
        public CardClip() : base()
        {
            this._index = new Dictionary<Guid, ICard>();
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Gets the card associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the card to get.</param>
        /// <value>The card associated with the specified <paramref name="key"/>.</value>
        /// <exception cref="KeyNotFoundException">
        /// Condition: If the property is retrieved and <paramref name="key"/> is not found.
        /// </exception>
        /// <exception cref="ArgumentNullException"> <paramref name="key"/> is <c>null</c>.</exception>
        public ICard this[Guid key]
        {
            get
            {
                // An unknown key throws KeyNotFoundException rather than returning null.
                return this._index[key];
            }
        }

        #endregion

        #region Overriden Mehtods

        /// <summary>Removes all elements from the <see cref="QuataTix.Logic.Models.Cards.CardClip"/>.</summary>
        protected override void ClearItems()
        {
            // The index is cleared together with the list so that stale Ids do not block later
            // inserts.
            this._index.Clear();

            base.ClearItems();
        }

        /// <summary>Inserts an element into the <see cref="QuataTix.Logic.Models.Cards.CardClip"/> at the specified index.</summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The <see cref="QuataTix.Logic.Models.Cards.ICard"/> to insert.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> is less than zero, or <paramref name="index"/> is greater than <see cref="QuataTix.Logic.Models.Cards.CardClip.Count"/>.
        /// </exception>
        protected override void InsertItem(int index, ICard item)
        {
            // Adding to the index first means a duplicate Id throws ArgumentException before the
            // list changes, so the list and the index always hold the same cards.
            this._index.Add(item.Id, item);

            base.InsertItem(index, item);
        }

        /// <summary>Replaces the element at the specified index.</summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index. The value can be <c>null</c> for reference types.</param>
        protected override void SetItem(int index, ICard item)
        {
            var card = this[index];

            // The old card's Id is removed before the new one is added, so replacing a card with
            // one that has the same Id does not count as a duplicate.
            this._index.Remove(card.Id);
            this._index.Add(item.Id, item);

            base.SetItem(index, item);
        }

        /// <summary>Removes the element at the specified index of the <see cref="QuataTix.Logic.Models.Cards.CardClip"/>.</summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> is less than zero, or <paramref name="index"/> is equal to or greater than <see cref="QuataTix.Logic.Models.Cards.CardClip.Count"/>.
        /// </exception>
        protected override void RemoveItem(int index)
        {
            var card = this[index];

            // The card is read before base removal because the index is cleaned up by the card's
            // Id.
            this._index.Remove(card.Id);

            base.RemoveItem(index);
        }

        #endregion

        #region Public Methods

        /// <summary>Returns a value that indicates whether the <see cref="CardClip"/> contains the specified card <see cref="Guid"/>.</summary>
        /// <param name="key">The card <see cref="Guid"/> to be tested to see whether it occurs in the <see cref="CardClip"/>. The value can be <c>null</c>.</param>
        /// <returns><c>true</c> if item is found in the <see cref="CardClip"/>; otherwise, <c>false</c>.</returns>
        public bool ContainsKey(Guid key)
        {
            // Looks up the Id index, not a search of the list.
            return this._index.ContainsKey(key);
        }

        /// <summary>
        /// Returns a copy of each series in which every card gets a new Id through ReId, linked
        /// again in the same order and grouping as the source.
        /// </summary>
        public CardClip ReIds()
        {
            var reId = new CardClip();

            // Only series whose head card (no Prev) is in this clip are copied. The rest of each
            // series comes from the Next chain, whether or not those cards were added to this
            // clip.
            var tops = this.Where(entry => entry.Prev == null);
            foreach (var top in tops)
            {
                var newTop = top.ReId();
                var series = top;
                var newSeries = newTop;

                while (series.Next != null)
                {
                    var newEntry = series.Next.Outlet.ReId();
                    // The new connection keeps the original AsDifferentGroup flag, so group breaks
                    // inside a series survive the copy.
                    var newConnection = new Connection<ICard>(
                        newSeries, newEntry, series.Next.AsDifferentGroup);

                    newSeries.Next = newConnection;
                    newEntry.Prev = newConnection;

                    series = series.Next.Outlet;
                    newSeries = newEntry;
                }
                // Cards are added only after the whole chain is relinked, head first, so each
                // series is stored in chain order.
                foreach (var entry in newTop.EnumerateUntilEndOfSeries())
                {
                    reId.Add(entry);
                }
            }

            return reId;
        }

        /// <summary>Returns a cloned card clip that contains no relationships with this instance.</summary>
        /// <returns>The cloned card clip.</returns>
        private CardClip Clone()
        {
            var clone = new CardClip();

            // Same walk as ReIds, but with Clone in place of ReId.
            var tops = this.Where(entry => entry.Prev == null);
            foreach (var top in tops)
            {
                var cloneTop = top.Clone();
                var series = top;
                var cloneSeries = cloneTop;

                while (series.Next != null)
                {
                    var cloneEntry = series.Next.Outlet.Clone();
                    var cloneConnection = new Connection<ICard>(
                        cloneSeries, cloneEntry, series.Next.AsDifferentGroup);

                    cloneSeries.Next = cloneConnection;
                    cloneEntry.Prev = cloneConnection;

                    series = series.Next.Outlet;
                    cloneSeries = cloneEntry;
                }
                foreach (var entry in cloneTop.EnumerateUntilEndOfSeries())
                {
                    clone.Add(entry);
                }
            }

            return clone;
        }

        /// <summary>
        /// Lists the annotation gadgets of the cards, grouped by series.
        /// </summary>
        public List<List<DrawnGadget>> ListAnnotationGadgets()
        {
            var series = new List<List<DrawnGadget>>();

            // An empty clip gives an empty outer list, not a list holding an empty series.
            if (this.Count <= 0)
            {
                return series;
            }

            var tops = this.Where(entry => entry.Prev == null);
            // Each series yields one inner list, in chain order, holding each card's
            // AnnotationGadget as it is returned.
            series.AddRange(tops.Select(top => top.EnumerateUntilEndOfSeries()
                .Select((card) => card.AnnotationGadget).ToList()));

            return series;
        }


        /// <summary>
        /// サムネイルの縮小表示に適したサイズでファイルを作成します。
        /// </summary>
        /// <param name="resourceLoader">リソースを取得するためのローダー。</param>
        /// <param name="resourceResolver">リソースを解決するためのリゾルバー。</param>
        /// <param name="userTemporaryFileFactory">テンポラリファイルを作成するためのファクトリー。</param>
        /// <param name="disposables">IAsyncDetachable を Attach するためのコレクション。</param>
        /// <param name="withAnnotations">注釈を伴うかどうか。</param>
        /// <param name="cancellationToken">キャンセルのハンドリング。</param>
        /// <returns>アノテーションがある場合とない場合で 2 次元。</returns>
        public async Task<List<List<IStorageFile>>> GetStandaloneThumbnailFilesAsync(
            IResourceLoader resourceLoader, IUserTemporaryFileFactory userTemporaryFileFactory, IResourceResolver resourceResolver,
            AsyncDisposables disposables, bool withAnnotations, CancellationToken cancellationToken)
        {
            var series = new List<List<IStorageFile>>();

            // 表示対象がなければ終わり。
            if (this.Count <= 0)
            {
                // An empty clip gives an empty outer list, with no temporary files created.
                return series;
            }

            // 先頭ノードのみ列挙する。
            var tops = this.Where(entry => entry.Prev == null);

            // 大きなものとして表示できる最大領域。
            var thumbnailArea = ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Large);

            foreach (var top in tops)
            {
                // このシリーズに属する画像ファイル群。
                var files = new List<IStorageFile>();

                // このシリーズのカードを列挙する。
                foreach (var card in top.EnumerateUntilEndOfSeries())
                {
                    // カードと同じサイズになるように調整した幅と高さ。
                    var thumbnailPixelSize = Math2D.FitWithinArea(thumbnailArea, card.Content.Size).ToPixelSize();
                    
                    // 縮小表示の大きさで合成器を作る。
                    using var composer = new DXImageRenderer(thumbnailPixelSize.Width, thumbnailPixelSize.Height);

                    // 新規に作ったリソースを取り出しておく。
                    var renderingSetup = composer.TakeResources();

                    // 縮小表示の大きさで図形の情報を取得する。
                    var layerFactories = Enumerable.Empty<IDXLayerFactory>();
                    try
                    {
                        // Only a missing server original is caught here. Any other failure,
                        // including cancellation, ends the whole method.
                        layerFactories = await card.GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Large, withAnnotations, false, cancellationToken, new Progress<AmountOfDataTransferred>());
                    }
                    catch (ServerResourceMissingException)
                    {
                        // サーバーに原本がない場合。壊れた画像にする。
                        layerFactories = new[]
                        {
                            new DXColorLayerFactory(
                                new Size(thumbnailPixelSize.Width, thumbnailPixelSize.Height),
                                 ThumbnailSpecifications.InvalidCardBackgroundColor),
                        };
                    }

                    // 図形に合成していく。
                    foreach (var layerFactory in layerFactories)
                    {
                        // Each layer is created from the card's own content size and the
                        // composer's pixel size. Layers are added in the order the factories
                        // return them.
                        var cardLayer = await layerFactory.CreateLayerAsync(renderingSetup,
                            card.Content.Size, new Size(composer.Width, composer.Height));
                        composer.AddLayer(cardLayer);
                    }

                    // もう要らないので掃除。
                    layerFactories = null;
                    renderingSetup = null;

                    // 次に出力先のファイルを用意してと。
                    TemporaryFile temporaryFile;

                    // 出力先のファイルを用意。
                    temporaryFile = await userTemporaryFileFactory.CreateUserTemporaryFileAsync(".jpg", cancellationToken);

                    // The temporary file is wrapped in a detachable, so if rendering or flushing
                    // throws, the finally block disposes it.
                    var detachable = temporaryFile.Attach();

                    try
                    {
                        // 　出力先ストリーム。
                        using (var exportStream = await detachable.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite))
                        {
                            // Every thumbnail is written as JPEG, which matches the ".jpg"
                            // temporary file created for it.
                            await composer.RenderToStreamAsync(DXImageContainerFormats.Jpeg, exportStream);

                            // The stream is flushed before it is disposed, so the JPEG bytes are
                            // written before the file is listed.
                            await exportStream.FlushAsync();
                        }

                        // 最後に出力したファイルをリストに加える。
                        files.Add(disposables.Add(detachable.Detach()).Ref);
                    }
                    finally
                    {
                        // ファイルデタッチャブルを破棄する。
                        await detachable.DisposeAsync();
                    }

                    // もう要らないので掃除。
                    thumbnailPixelSize = default(PixelSize);
                    detachable = null;
                }

                // Each series adds one inner list, one file per card in chain order, even when
                // that list is empty.
                series.Add(files);

                files = null;
            }

            return series;
        }


        /// <summary>
        /// コピー用クリップを作成します。
        /// </summary>
        /// <param name="cards">基になるカードのセット。</param>
        /// <param name="author">コピーを取ったユーザーのタグ。</param>
        /// <returns>コピーを取ったユーザーの依存を構築した新規のカードクリップ。</returns>
        public static CardClip From(IEnumerable<ICard> cards, UserTag author)
        {
            // The input is copied into a list only when it is not one already, so a lazy sequence
            // is read just once.
            var reference = cards as IList<ICard> ?? cards.ToList();

            var picCore = new CardClip();
            foreach (var card in reference)
            {
                // Add runs InsertItem, so duplicate Ids in the input throw here.
                picCore.Add(card);
            }

            // Cloning detaches the copy from the source cards and their links. The author is then
            // set only on the clones, so the cards passed in keep their original author.
            var pic = picCore.Clone();
            foreach (var card in pic)
            {
                card.Author = author;
            }

            return pic;
        }

        #endregion
    }
}
