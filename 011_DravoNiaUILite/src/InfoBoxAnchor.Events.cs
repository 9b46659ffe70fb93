using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed partial class InfoBoxAnchor
    {
        public InfoBoxAnchor()
        {
            DefaultStyleKey = typeof(InfoBoxAnchor);
            SizeChanged += InfoBoxAnchor_SizeChanged;
        }

        /// <summary>
        /// The anchor follows the size of the info box it holds, so the size handler moves from the
        /// old box to the new one before the anchor is placed again.
        /// </summary>
        private void OnInfoBoxChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldInfoBox = e.OldValue as InfoBox;
            if (oldInfoBox != null)
            {
                oldInfoBox.SizeChanged -= infoBox_SizeChanged;
            }
            var newInfoBox = e.NewValue as InfoBox;
            if (newInfoBox != null)
            {
                newInfoBox.SizeChanged += infoBox_SizeChanged;
            }
            UpdateAnchor();
        }
    }
}
