using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.Services 
{
    /// <summary>
    /// Messaging service.
    /// </summary>
    /// <remarks>
    /// Multiple dialogs will not be opened at same time.
    /// </remarks>
    public interface IMessageDialogService
    {
        /// <summary>
        /// Gets whether showing dialog.
        /// </summary>
        bool IsShowing { get; }

        /// <summary>
        /// Shows dialog.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <returns>Async operation.</returns>
        Task ShowAsync(string message);

        /// <summary>
        /// Shows dialog.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <returns>Async operation.</returns>
        Task ShowAsync(string message, string title);

        /// <summary>
        /// Shows dialogs with commands.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="commands">Commands.</param>
        /// <returns>Async operation.</returns>
        Task<object> ShowAsync(string message, IEnumerable<IDialogCommand> commands);

        /// <summary>
        /// Shows dialogs with commands.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <param name="commands">Commands.</param>
        /// <returns>Async operation.</returns>
        Task<object> ShowAsync(string message, string title, IEnumerable<IDialogCommand> commands);

        /// <summary>
        /// Shows dialog with message resource.
        /// </summary>
        /// <param name="resourceId">Resource id for message.</param>
        /// <param name="parameters">Parameters for resource message.</param>
        /// <returns>Async operation.</returns>
        Task ShowResourceAsync(string resourceId, params object[] parameters);

        /// <summary>
        /// Shows resolved message in current <see cref="Windows.ApplicationModel.Resources.Core.ResourceContext"/>.
        /// </summary>
        /// <param name="message">Resolvable message.</param>
        /// <returns>Async operation.</returns>
        Task ShowResourceAsync(IStringResolver message);

        /// <summary>
        /// Shows resolved message in current <see cref="Windows.ApplicationModel.Resources.Core.ResourceContext"/>.
        /// </summary>
        /// <param name="message">Resolvable message.</param>
        /// <param name="commands">Dialog commands.</param>
        /// <returns>Async operation.</returns>
        Task<object> ShowResourceAsync(IStringResolver message, IEnumerable<IDialogCommand> commands);

        /// <summary>
        /// Shows resolved message in current <see cref="Windows.ApplicationModel.Resources.Core.ResourceContext"/>.
        /// </summary>
        /// <param name="message">Resolvable message.</param>
        /// <param name="title">Title.</param>
        /// <returns>Async operation.</returns>
        Task ShowResourceAsync(IStringResolver message, IStringResolver title);

        /// <summary>
        /// Shows resolved message in current <see cref="Windows.ApplicationModel.Resources.Core.ResourceContext"/>.
        /// </summary>
        /// <param name="message">Resolvable message.</param>
        /// <param name="title">Title.</param>
        /// <param name="commands">Dialog commands.</param>
        /// <returns>Async operation.</returns>
        Task<object> ShowResourceAsync(IStringResolver message, IStringResolver title, IEnumerable<IDialogCommand> commands);
    }
}
