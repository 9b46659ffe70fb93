namespace QuataTix.Services 
{
    /// <summary>
    /// Provides environment property about UI presence.
    /// </summary>
    public interface IWindowActivityMonitor
    {
        /// <summary>
        /// Gets whether ApplicationView.Activated event handled.
        /// </summary>
        bool IsActivated { get; }
    }
}
