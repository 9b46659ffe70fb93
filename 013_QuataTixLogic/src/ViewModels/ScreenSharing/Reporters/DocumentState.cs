namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// ドキュメントの状態を取得します
    /// </summary>
    public sealed class DocumentState
    {
        /// <summary>
        /// 作成者を取得します
        /// </summary>
        readonly long _author;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="author">作成者</param>
        public DocumentState(long author)
        {
            // The author is fixed at creation, and later tags for the same id do not change it.
            _author = author;
        }

        /// <summary>
        /// 存在しないかどうかを取得または設定します
        /// </summary>
        public bool IsMissing { get; set; }

        /// <summary>
        /// 現在のページ番号を取得または設定します
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// 作成者を取得します
        /// </summary>
        public long Author
        {
            // Only this value is fixed. IsMissing and CurrentPage are changed in place by the
            // manager.
            get { return _author; }
        }
    }
}
