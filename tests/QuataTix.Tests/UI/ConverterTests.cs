/*
 * Calls each UI value converter's Convert or ConvertBack directly, with null target type and
 * culture unless a method needs one, and checks the result. The tests are grouped by converter
 * family: boolean, presence, double and enum/alignment. The cases cover inputs that are not the
 * expected type, such as null or a string where a boolean is expected. The double converters also
 * take their number as a string parameter.
 */
using DravoNia.UI;
using Windows.UI.Xaml;
using Xunit;

namespace QuataTix.Tests.UI
{
    public class ConverterTests
    {
        [Fact]
        public void BooleanConverters()
        {
            Assert.Equal(false, new BooleanInverter().Convert(true, null, null, null));
            // Null counts as false, so the inverter gives true.
            Assert.Equal(true, new BooleanInverter().Convert(null, null, null, null));
            Assert.Equal(Visibility.Collapsed, new BooleanNegationToVisibilityConverter().Convert(true, null, null, null));
            // A non-boolean input counts as not true, so the negation shows the element.
            Assert.Equal(Visibility.Visible, new BooleanNegationToVisibilityConverter().Convert("x", null, null, null));
            Assert.Equal(true, new BooleanNegationToVisibilityConverter().ConvertBack(Visibility.Collapsed, null, null, null));
            Assert.Equal(Visibility.Visible, new BooleanToVisibilityConverter().Convert(true, null, null, null));
            // Null counts as false here too, giving Collapsed.
            Assert.Equal(Visibility.Collapsed, new BooleanToVisibilityConverter().Convert(null, null, null, null));
        }

        [Fact]
        public void PresenceConverters()
        {
            Assert.Equal(Visibility.Visible, new NullToVisibleConverter().Convert(null, null, null, null));
            Assert.Equal(Visibility.Collapsed, new NotNullToVisibleConverter().Convert(null, null, null, null));
            // An empty string is treated like null.
            Assert.Equal(Visibility.Visible, new StringIsNullOrEmptyToVisibleConverter().Convert("", null, null, null));
            Assert.Equal(Visibility.Collapsed, new StringIsNullOrEmptyToVisibleConverter().Convert("a", null, null, null));
        }

        [Fact]
        public void DoubleConvertersRoundTripWithTheirParameter()
        {
            var half = new DoubleHalf();
            // With parameter "100", 300 becomes 100, and ConvertBack on the next line returns 100
            // to 300.
            Assert.Equal(100d, half.Convert(300d, null, "100", null));
            Assert.Equal(300d, half.ConvertBack(100d, null, "100", null));
            // The parameter "wide" is not a number, and the result is 150, half of 300.
            Assert.Equal(150d, half.Convert(300d, null, "wide", null));

            var translator = new DoubleTranslator();
            // 30 with "-5" gives 25, which matches adding the parameter, and ConvertBack gives 25
            // - (-5) = 30.
            Assert.Equal(25d, translator.Convert(30d, null, "-5", null));
            Assert.Equal(30d, translator.ConvertBack(25d, null, "-5", null));

            Assert.Equal(-5d, new DoubleSignInverter().Convert(5d, null, null, null));
        }

        [Fact]
        public void EnumAndAlignmentConverters()
        {
            var enumConverter = new EnumToStringConverter();
            Assert.Equal("Collapsed", enumConverter.Convert(Visibility.Collapsed, null, null, null));
            // ConvertBack needs the target type to turn the name back into an enum value.
            Assert.Equal(Visibility.Collapsed, enumConverter.ConvertBack("Collapsed", typeof(Visibility), null, null));

            var alignment = new TextAlignmentToHorizontalAlignmentConverter();
            // Justify has no direct horizontal counterpart and maps to Stretch, while null falls
            // back to Left.
            Assert.Equal(HorizontalAlignment.Stretch, alignment.Convert(TextAlignment.Justify, null, null, null));
            Assert.Equal(HorizontalAlignment.Right, alignment.Convert(TextAlignment.Right, null, null, null));
            Assert.Equal(HorizontalAlignment.Left, alignment.Convert(null, null, null, null));
        }
    }
}
