/*
 * Holds a document's author, fixed when the object is created, together with a settable missing
 * flag and a current page number.
 */
using Windows.Foundation;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed class DocumentState
    {
        private readonly long _author;

        public DocumentState(long author)
        {
            _author = author;
        }

        /// <summary>ドキュメントが見つからなかった場合に true をセットします。</summary>
        public bool IsMissing { get; set; }

        public int CurrentPage { get; set; }

        public long Author { get { return _author; } }
    }
}
