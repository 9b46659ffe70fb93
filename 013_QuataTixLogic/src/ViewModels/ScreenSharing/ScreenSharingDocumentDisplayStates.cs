/*
 * Holds an immutable snapshot of how a shared document is shown: page index, scale, center point
 * and media playback position and state.
 */
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    public struct ScreenSharingDocumentDisplayStates
    {
        private readonly int _pageIndex;
        private readonly double _scale;
        private readonly Point _center;
        private readonly bool _isPlaying;
        private readonly double _currentTime;
        private readonly bool _isPlayEnded;

        /// <summary>
        /// Values are stored as given, without range checks. A default instance has page 0, scale
        /// 0, a zero center, playback not running, time 0 and not ended.
        /// </summary>
        public ScreenSharingDocumentDisplayStates(int pageIndex, double scale, Point center, bool isPlaying, double currentTime, bool isPlayEnded)
        {
            this._pageIndex = pageIndex;
            this._scale = scale;
            this._center = center;
            this._isPlaying = isPlaying;
            this._currentTime = currentTime;
            this._isPlayEnded = isPlayEnded;
        }

        public int PageIndex
        {
            get { return this._pageIndex; }
        }

        public double Scale
        {
            get { return this._scale; }
        }

        public Point Center
        {
            get { return this._center; }
        }

        public bool IsPlaying
        {
            get { return this._isPlaying; }
        }

        public double CurrentTime
        {
            get { return this._currentTime; }
        }

        public bool IsPlayEnded
        {
            get { return this._isPlayEnded; }
        }
    }
}
