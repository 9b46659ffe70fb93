/*
 * Exposes print progress to a view as two flags, IsPrinting and InTask, and a message string.
 */
namespace QuataTix.Logic.ViewModels.Print
{
    public interface IPrintProgressViewViewModel
    {
        bool IsPrinting { get; }

        string ProgressMessage { get; }

        bool InTask { get; }
    }
}
