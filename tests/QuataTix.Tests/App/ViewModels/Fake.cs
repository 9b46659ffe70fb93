using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Windows.AppModel;

namespace QuataTix.Tests.App.ViewModels
{
    // Stands in for a service interface in a test: the named members answer through the given
    // functions (a property by its getter name, "get_X"), every other member gives its default.
    public class Fake : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> _members;

        public static T Of<T>(params (string Name, Func<object[], object> Answer)[] members)
        {
            var proxy = Create<T, Fake>();
            ((Fake)(object)proxy)._members = members.ToDictionary(m => m.Name, m => m.Answer);
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (_members.TryGetValue(method.Name, out var answer)) return answer(args);
            var type = method.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { Default(result) });
            }
            return Default(type);
        }

        private static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    // Resource strings come back as their keys, or as the text given for a key.
    public sealed class KeyResources : IResourceLoader
    {
        private readonly Dictionary<string, string> _texts;
        public KeyResources(params (string Key, string Text)[] texts) { _texts = texts.ToDictionary(t => t.Key, t => t.Text); }
        public string GetString(string resource) => _texts.TryGetValue(resource, out var text) ? text : resource;
    }
}
