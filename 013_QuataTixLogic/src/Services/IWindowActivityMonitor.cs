/*
 * Reports whether the window is currently activated.
 */
namespace QuataTix.Logic.Services
{
    public interface IWindowActivityMonitor
    {
        bool IsActivated { get; }
    }
}
