namespace DravoNia.UI
{
    /// <summary>
    /// Which input path produced a gesture; Unknown is the default value.
    /// </summary>
    public enum Gesture
    {
        Unknown,
        Pointer,
        Manipulation,
        // A single pointer dragged past the threshold, or the left mouse button.
        Swipe,
        // The names other recognizers and views use for the same states.
        Flick = Swipe,
        None = Unknown,
        Stroke = Pointer
    }
}
