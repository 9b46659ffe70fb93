/*
 * Links one card to another card's view model, which is looked up in a card container by the
 * destination's id. The provider builds one private connector up front, and GetConnector returns
 * that same instance only while the link resolves, otherwise null. The connector keeps no copies:
 * each property reads the card's connector and the container on every access. AsDifferentGroup and
 * Destination assume IsAvailable held.
 */
using DravoNia.Series;
using QuataTix.Logic.Models.Cards;

namespace QuataTix.Logic.ViewModels.Cards
{
    /// <summary>
    /// <see cref="CardViewModel"/> に結合するオブジェクトを提供するクラス
    /// </summary>
    internal sealed class CardViewModelConnectorProvider
    {
        #region Constructors

        /// <summary>
        /// インスタンスの初期化を行う
        /// </summary>
        /// <param name="card">結合するカード</param>
        /// <param name="cardContainer">カードを保存しているコンテナ</param>
        public CardViewModelConnectorProvider(ICard card, ICardContainer cardContainer)
        {
            // The connector is created once here, but its availability is evaluated on each
            // GetConnector call rather than fixed at construction.
            _connector = new CardViewModelConnector(card, cardContainer);
        }

        #endregion

        #region Others

        /// <summary>
        /// 結合するオブジェクトを返す処理
        /// </summary>
        /// <returns>
        /// 結合するオブジェクト。利用できない場合には null
        /// </returns>
        public IConnector<CardViewModel> GetConnector()
        {
            // Callers must handle null; for example, a card whose destination id is not in the
            // container yields null.
            return _connector.IsAvailable ? _connector : null;
        }

        #endregion

		#region Nest class

        /// <summary>
        /// 結合のためのクラス
        /// </summary>
        private sealed class CardViewModelConnector : IConnector<CardViewModel>
        {
            #region Constructors

            /// <summary>
            /// インスタンスの初期化を行う
            /// </summary>
            /// <param name="card">結合するカード</param>
            /// <param name="cardContainer">カードを保管しているコンテナ</param>
            public CardViewModelConnector(ICard card, ICardContainer cardContainer)
            {
                _card = card;
                _cardContainer = cardContainer;
            }

            #endregion

            #region IConnector members

            /// <summary>
            /// 結合処理が可能かどうかを返す
            /// </summary>
            public bool IsAvailable
            {
                // The checks run left to right and stop early, so a null connector or container
                // never reaches the dereference or lookup after it.
                get { return _card.Connector != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Connector.Destination.Id); }
            }

            /// <summary>
            /// グラフ描画時に線の重なりを優先するかを返す
            /// </summary>
            public bool AsDifferentGroup
            {
                get { return _card.Connector.AsDifferentGroup; }
            }

            /// <summary>
            /// 結合先のカードを返す
            /// </summary>
            public CardViewModel Destination
            {
                // The container is indexed fresh on each access, so read this only after
                // IsAvailable is true.
                get { return _cardContainer[_card.Connector.Destination.Id]; }
            }

            #endregion

            #region Private members

            /// <summary>
            /// 入力元のカード
            /// </summary>
            private readonly ICard _card;

            /// <summary>
            /// カードが収められているコンテナ
            /// </summary>
            private readonly ICardContainer _cardContainer;

            #endregion
        }

        #endregion

        #region Private members

        /// <summary>
        /// <see cref="CardViewModel"/> に結合するオブジェクト
        /// </summary>
        private readonly CardViewModelConnector _connector;

        #endregion
    }
}
