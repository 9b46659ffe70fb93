namespace DravoNia.UI
{
    /// <summary>
    /// Which input path produced a gesture; Unknown is the default value.
    /// </summary>
    public enum Gesture
    {
        Unknown,
        Pointer,
        Manipulation
    }
}
