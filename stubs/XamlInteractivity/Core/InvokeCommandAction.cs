// Stands in for the XAML Behaviors SDK (Microsoft.Xaml.Interactions.Core), not served: InvokeCommandAction.
using System.Windows.Input;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Microsoft.Xaml.Interactions.Core
{
    /// <summary>
    /// Executes Command with CommandParameter, or without one with the event's arguments, passed through InputConverter where one is set.
    /// </summary>
    public sealed class InvokeCommandAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Unlike the SDK, where InputConverter and its parameter and language are dependency
        /// properties, these three are plain properties and cannot take a binding.
        /// </summary>
        public IValueConverter InputConverter { get; set; }

        public object InputConverterParameter { get; set; }

        public string InputConverterLanguage { get; set; }

        public object Execute(object sender, object parameter)
        {
            var command = Command;
            if (command == null) return false;
            var commandParameter = CommandParameter;
            if (commandParameter == null)
            {
                commandParameter = InputConverter != null
                    ? InputConverter.Convert(parameter, typeof(object), InputConverterParameter, InputConverterLanguage)
                    : parameter;
            }
            if (!command.CanExecute(commandParameter)) return false;
            command.Execute(commandParameter);
            return true;
        }
    }
}
