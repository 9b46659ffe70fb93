// Stands in for Prism for Windows (Prism.Commands.DelegateCommand), which is not served.
using System;

namespace Prism.Commands
{
    /// <summary>A command without parameter: Execute runs the action, CanExecute asks the condition.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null) throw new ArgumentNullException(nameof(executeMethod));
        }
    }
}
