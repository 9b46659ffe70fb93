/*
 * Read-only printing status: whether printing runs, a progress message, and whether a task is in
 * progress.
 */
namespace QuataTix.ViewModels.Print
{
    public interface IPrintProgressViewViewModel
    {
        bool IsPrinting { get; }

        string ProgressMessage { get; }

        bool InTask { get; }

    }
}
