namespace QuataTix.Logic.Models.Cards.Gadgets {
  /// <summary>
  /// The touch operation mode in the drawing page.
  /// </summary>
  public enum DrawingTouchMode {
    /// <summary>
    /// Move to panning.
    /// </summary>
    Panning,

    /// <summary>
    /// Move to pen-drawing.
    /// </summary>
    Pen,

    /// <summary>
    /// Move to eraser-likening.
    /// </summary>
    Eraser
  }
}
