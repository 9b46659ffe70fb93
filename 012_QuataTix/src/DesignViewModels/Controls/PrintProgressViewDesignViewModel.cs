/*
 * Reports a print already under way: the constructor sets InTask and IsPrinting to true and
 * ProgressMessage to a fixed "3 / 10" text, and nothing changes them afterwards.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Print;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class PrintProgressViewDesignViewModel : IPrintProgressViewViewModel
    {
        public PrintProgressViewDesignViewModel()
        {
            this.InTask = true;
            this.IsPrinting = true;
            this.ProgressMessage = "3 / 10";
        }

        public bool IsPrinting { get; private set; }
        public string ProgressMessage { get; private set; }
        public bool InTask { get; private set; }
    }
}
