/*
 * Shows message dialogs built from plain strings or from IStringResolver resources, with an
 * optional title. The overloads that take IDialogCommand buttons return a Task<object>, while the
 * rest return a plain Task. A resource-id overload also accepts params values, and IsShowing
 * reports whether a dialog is up.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface IMessageDialogService
    {
        bool IsShowing { get; }

        Task ShowAsync(string message);
        Task ShowAsync(string message, string title);
        Task<object> ShowAsync(string message, IEnumerable<IDialogCommand> commands);
        Task<object> ShowAsync(string message, string title, IEnumerable<IDialogCommand> commands);

        Task ShowResourceAsync(IStringResolver message);
        Task ShowResourceAsync(IStringResolver message, IStringResolver title);
        Task<object> ShowResourceAsync(IStringResolver message, IEnumerable<IDialogCommand> commands);
        Task<object> ShowResourceAsync(IStringResolver message, IStringResolver title, IEnumerable<IDialogCommand> commands);
        Task ShowResourceAsync(string resourceId, params object[] parameters);
    }
}
