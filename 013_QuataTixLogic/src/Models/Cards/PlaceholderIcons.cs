/*
 * Creates two shared placeholder icons exactly once, when the static constructor runs. Each icon
 * is built from a vector path string, a 225 by 225 layout and three colors. Both icons take the
 * same white parent foreground, the same gray child foreground and a transparent key, so changing
 * those locals changes both icons together.
 */
namespace QuataTix.Logic.Models.Cards
{
    using DravoNia.UI.DX;
    using DravoNiaDX;
    using Windows.Foundation;
    using Windows.UI;
    using Windows.UI.Xaml;

    public static class PlaceholderIcons
    {
        #region Define

        /// <summary>
        /// Assigned only in the static constructor and readonly afterwards, so every caller
        /// receives the same instance.
        /// </summary>
        public static readonly PlaceholderIcon WebPage;
        public static readonly PlaceholderIcon Map;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before the first access to either field; an exception here would make the
        /// type unusable for the rest of the process.
        /// </summary>
        static PlaceholderIcons()
        {
            var foregroundParent = Colors.White;
            // Opaque medium gray, passed as the fourth constructor argument of both icons.
            var foregroundChild = Color.FromArgb(255, 109, 109, 114);
            var key = Colors.Transparent;

            // Arguments are passed positionally in the order parent foreground, path data, layout,
            // child foreground, key; swapping the two color locals would not be caught by the
            // compiler, because both are Color values.
            WebPage = new PlaceholderIcon(
                foregroundParent, 
                "M32.509,11.481 C23.109,11.481 15.461,19.129 15.461,28.528 C15.461,37.931 23.109,45.58 32.509,45.58 C41.91,45.58 49.559,37.931 49.559,28.528 C49.559,19.129 41.91,11.481 32.509,11.481 z M32.509,8.665 C43.461,8.665 52.373,17.575 52.373,28.528 C52.373,33.3204 50.6672,37.7215 47.831,41.1565 L47.6248,41.3945 L50.5187,44.2876 L51.411,43.396 L61.674,53.654 L57.899,57.431 L47.635,47.169 L48.5273,46.2773 L45.6531,43.4031 L45.1366,43.8507 C41.7015,46.6866 37.3005,48.392 32.509,48.392 C21.556,48.392 12.645,39.482 12.645,28.528 C12.645,17.575 21.556,8.665 32.509,8.665 z M4,4 L4,62.099 L69.625,62.099 L69.625,4 z M0,0 L73.625,0 L73.625,66.099 L0,66.099 z",
                new DXPathLayout(new Size(225, 225)),
                foregroundChild,
                key);
            // Uses the same argument order and colors as WebPage, but gets its own separate
            // DXPathLayout instance of the same size.
            Map = new PlaceholderIcon(
                foregroundParent,
                "M34.847,23.4727 L34.4435,23.4733 C17.9463,23.5266 6.56285,25.21 2.1904,28.984 L2.001,29.1535 L2.001,31.892 L34.847,31.892 z M2.001,2.811 L2.001,27.2428 L2.13744,27.1477 C4.444,25.5874 7.83836,24.4809 11.7819,23.7032 L11.942,23.6725 L3.17963,2.811 z M0,0.809 L18.921,0.809 C18.371,1.398 17.911,2.073 17.564,2.811 L4.80853,2.811 L13.4556,23.398 L13.4937,23.3914 C20.0561,22.289 27.8362,21.9876 34.607,21.9698 L34.847,21.9695 L34.847,2.811 L31.656,2.811 C31.31,2.073 30.85,1.398 30.3,0.809 L36.849,0.809 L36.849,33.894 L0,33.894 z M24.611,0 C27.988,0 30.726,2.738 30.726,6.116 C30.726,8.85981 28.9185,11.1824 26.4293,11.957 L26.177,12.0287 L26.177,20.589 C26.177,21.352 25.56,21.97 24.796,21.97 L24.425,21.97 C23.661,21.97 23.043,21.352 23.043,20.589 L23.043,12.0281 L22.7926,11.957 C20.3032,11.1824 18.495,8.85981 18.495,6.116 C18.495,2.738 21.234,0 24.611,0 z",
                new DXPathLayout(new Size(225, 225)),
                foregroundChild,
                key);
        }

        #endregion
    }
}
