namespace QuataTix.Logic.Events.Print
{
  /// <summary>
  /// Defines constants that indicate the print state.
  /// </summary>
  public enum PrintTaskState
  {
    /// <summary>
    /// Indicates that printing is not processing now.
    /// </summary>
    Idle,

    /// <summary>
    /// Indicates that printing is generating a preview document now.
    /// </summary>
    Previewing,

    /// <summary>
    /// Indicates that the printing is sending a print document to DSP now.
    /// </summary>
    Printing
  }
}
