// Stands in for Prism for Windows (Prism.Commands.DelegateCommandBase), which is not served.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>A command that runs the delegates it is given.</summary>
    public abstract class DelegateCommandBase : ICommand
    {
        readonly Action<object> _executeMethod;
        readonly Func<object, bool> _canExecuteMethod;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            if (executeMethod == null || canExecuteMethod == null) throw new ArgumentNullException(nameof(executeMethod));
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        bool ICommand.CanExecute(object parameter)
        {
            return _canExecuteMethod(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            _executeMethod(parameter);
        }
    }
}
