/*
 * Value type holding MinScale and MaxScale plus LimitMinScale and LimitMaxScale; Default uses 1 to
 * 20 with limits of 0.01 to 40.
 */
namespace DravoNia.UI
{
    public struct ScaleTranslationDesc
    {
        public static readonly ScaleTranslationDesc Default = new ScaleTranslationDesc(1.0, 20.0, 0.01, 40.0);

        private readonly double _minScale;
        private double _maxScale;
        private readonly double _limitMinScale;
        private readonly double _limitMaxScale;

        public ScaleTranslationDesc(double minScale, double maxScale, double limitMinScale, double limitMaxScale)
        {
            _minScale = minScale;
            _maxScale = maxScale;
            _limitMinScale = limitMinScale;
            _limitMaxScale = limitMaxScale;
        }

        public double MinScale { get { return _minScale; } }
        /// <summary>
        /// Only MaxScale is settable; as this is a struct, the setter changes just the instance it
        /// is called on, and copies made earlier keep the old value.
        /// </summary>
        public double MaxScale { get { return _maxScale; } set { _maxScale = value; } }

        public double LimitMinScale { get { return _limitMinScale; } }
        public double LimitMaxScale { get { return _limitMaxScale; } }

    }
}
