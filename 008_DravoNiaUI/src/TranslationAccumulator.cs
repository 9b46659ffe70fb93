/*
 * Sums the translation deltas passed in since the last Reset and reports that sum minus the net
 * displacement from the start position to the latest position, both computed through Math2D. Reset
 * must run first: it sets the start, zeroes the sum and aligns the current position with the
 * start. Without a Reset, all three points stay at their default values.
 */
using Windows.Foundation;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public sealed class TranslationAccumulator
    {
        private Point _startPosition;
        private Point _currentPosition;
        private Point _translation;

        public void Reset(Point startPosition)
        {
            _translation = new Point(0.0, 0.0);
            _startPosition = startPosition;
            _currentPosition = startPosition;
        }

        public void Accumulate(Point currentPosition, Point translation)
        {
            _currentPosition = currentPosition;
            _translation = Math2D.Add(_translation, translation);
        }

        public Point Translation
        {
            get
            {
                Point backTranslation = Math2D.Subtract(_currentPosition, _startPosition);
                return Math2D.Subtract(_translation, backTranslation);
            }
        }
    }
}
