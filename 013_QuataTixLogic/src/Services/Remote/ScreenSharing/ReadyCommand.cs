/*
 * Immutable pair of a user ID and that user's new ready flag; default(ReadyCommand) holds user 0
 * and not ready.
 */
namespace QuataTix.Logic.Services.Remote.ScreenSharing
{
    /// <summary>
    /// サーバから各受講者へのレディ状態通知APIで使われる、レディ通知です。
    /// </summary>
    public struct ReadyCommand
    {
        private readonly long _user;
        private readonly bool _isReadied;
        /// <summary>
        /// Both values are fixed here and exposed only through getters.
        /// </summary>
        public ReadyCommand(long user, bool isReadied)
        {
            _user = user;
            _isReadied = isReadied;
        }

        /// <summary>対象とする受講者。</summary>
        /// <value>受講者のユーザーID。</value>
        public long User
        {
            get { return _user; }
        }

        /// <summary>新しいレディ状態。</summary>
        /// <value>レディ状態ならtrue、非レディ状態ならfalse。</value>
        public bool IsReadied
        {
            get { return _isReadied; }
        }
    }
}
