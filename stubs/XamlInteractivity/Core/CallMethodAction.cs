// Stands in for the XAML Behaviors SDK (Microsoft.Xaml.Interactions.Core), not served: CallMethodAction.
using System.Linq;
using System.Reflection;
using Microsoft.Xaml.Interactivity;
using Windows.UI.Xaml;

namespace Microsoft.Xaml.Interactions.Core
{
    /// <summary>
    /// Calls the public method MethodName of TargetObject (else of the event's sender): one without parameters,
    /// or one taking the sender and the event's arguments.
    /// </summary>
    public sealed class CallMethodAction : DependencyObject, IAction
    {
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            "TargetObject", typeof(object), typeof(CallMethodAction), new PropertyMetadata(null));

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        public string MethodName { get; set; }

        public object Execute(object sender, object parameter)
        {
            var target = TargetObject ?? sender;
            if (target == null || string.IsNullOrEmpty(MethodName)) return false;
            foreach (var method in target.GetType().GetRuntimeMethods().Where(m => m.IsPublic && !m.IsStatic && m.Name == MethodName))
            {
                var parameters = method.GetParameters();
                if (parameters.Length == 0)
                {
                    method.Invoke(target, null);
                    return true;
                }
                if (parameters.Length == 2 && parameters[0].ParameterType.IsAssignableFrom(typeof(object))
                    && (parameter == null ? !parameters[1].ParameterType.IsValueType : parameters[1].ParameterType.IsInstanceOfType(parameter)))
                {
                    method.Invoke(target, new[] { sender, parameter });
                    return true;
                }
            }
            return false;
        }
    }
}
