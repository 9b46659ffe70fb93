/*
 * Current card editing activity; Nothing is the zero default.
 */
namespace QuataTix.ViewModels.Cards
{
    public enum CardEditMode
    {
        Nothing,

        Drawing,
        TitleEditing,
        AnnotationEditing,

        AudioCapturing
    }
}
