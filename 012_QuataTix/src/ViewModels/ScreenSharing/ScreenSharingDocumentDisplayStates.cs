/*
 * Immutable snapshot of what remote control must send to the document side: page index, zoom
 * scale, center point and video-card playback state. All fields are readonly and set once by the
 * constructor, and the properties only read them.
 */
using Windows.Foundation;

namespace QuataTix.ViewModels.ScreenSharing
{
    /// <summary>
    /// 遠隔操作で資料側に送るべき内容をまとめた構造体
    /// </summary>
    public struct ScreenSharingDocumentDisplayStates
    {
        private readonly int _pageIndex;
        private readonly double _scale;
        private readonly Point _center;
        private readonly bool _isPlaying;
        private readonly double _currentTime;
        private readonly bool _isPlayEnded;

        /// <summary>
        /// Arguments are stored as given with no checks, so any range rules for page or scale are
        /// left to whoever builds or reads the value. A default-constructed value has page 0, scale
        /// 0, its center at the origin and playback stopped at time 0.
        /// </summary>
        public ScreenSharingDocumentDisplayStates(int pageIndex, double scale, Point center, bool isPlaying, double currentTime, bool isPlayEnded)
        {
            _pageIndex = pageIndex;
            _scale = scale;
            _center = center;
            _isPlaying = isPlaying;
            _currentTime = currentTime;
            _isPlayEnded = isPlayEnded;
        }

        /// <summary>
        /// 資料上の現在のページ
        /// </summary>
        public int PageIndex => _pageIndex;

        /// <summary>
        /// 資料の倍率
        /// </summary>
        public double Scale => _scale;

        /// <summary>
        /// 資料の現在の中心位置
        /// </summary>
        public Point Center => _center;

        /// <summary>
        /// ビデオカードの再生中かどうか
        /// </summary>
        public bool IsPlaying => _isPlaying;

        /// <summary>
        /// ビデオカードの再生時間
        /// </summary>
        public double CurrentTime => _currentTime;

        /// <summary>
        /// ビデオカードの再生が終了しているかどうか
        /// </summary>
        public bool IsPlayEnded => _isPlayEnded;
    }
}
