/*
 * Content common to a page: a title, a subtitle, and an optional message with its flag.
 */
namespace QuataTix.ViewModels.Common
{
    public interface IPageContentViewModel
    {
        string Title { get; }
        string Subtitle { get; }
        bool HasMessage { get; }
        string Message { get; }
    }
}
