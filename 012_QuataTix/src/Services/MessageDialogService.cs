/*
 * Shows modal message dialogs whose texts come through the injected resource loader. Every
 * overload ends up in the three-argument ShowAsync. That method builds a MessageDialog, adds one
 * button per supplied command, marks the default and cancel buttons, and awaits the user's choice.
 * The resource overloads only turn resolvers or a resource id into strings before calling it. A
 * static flag shared by all instances makes a call that arrives while a dialog is open return null
 * without showing anything.
 */
namespace QuataTix.Services
{
    using Prism.Windows.AppModel;

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Windows.UI.Popups;

    public sealed class MessageDialogService : IMessageDialogService
    {
        #region Fields

        private readonly IResourceLoader _resourceLoader;

        private static bool _isShowing;

        #endregion

        #region Constructors

        public MessageDialogService(IResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True from just before the dialog opens until its ShowAsync completes or throws.
        /// </summary>
        public bool IsShowing => _isShowing;

        #endregion

        #region IMessageDialogService

        #region Plain text

        public async Task ShowAsync(string message)
        {
            await ShowAsync(message, null, null);
        }

        public async Task ShowAsync(string message, string title)
        {
            await ShowAsync(message, title, null);
        }

        static MessageDialog CreateMessageDialog(string message, string title)
        {
            // A null title selects the one-argument constructor, so no title is passed.
            if (title == null)
                return new MessageDialog(message);
            return new MessageDialog(message, title);
        }

        public Task<object> ShowAsync(string message, IEnumerable<IDialogCommand> commands)
        {
            return ShowAsync(message, null, commands);
        }

        public async Task<object> ShowAsync(string message, string title, IEnumerable<IDialogCommand> commands)
        {
            // A skipped call returns null, which callers cannot tell apart from a chosen command
            // whose Id is null.
            if (_isShowing)
                return null;

            var dialog = CreateMessageDialog(message, title);

            if (commands != null)
            {
                // A value of -1 means no command of that type was seen, so the dialog's own index
                // property is left untouched.
                int defaultCommandIndex = -1;
                int cancelCommandIndex = -1;

                int index = 0;
                foreach (var cmd in commands)
                {
                    {
                        // Each handler closes over its own command and does nothing when that
                        // command has no Invoked action.
                        var command = cmd;
                        UICommandInvokedHandler handler =
                            c =>
                            {
                                if (command.Invoked == null) return;

                                command.Invoked();
                            };
                        // The command's Id becomes the UICommand's Id, which is what the awaited
                        // dialog hands back.
                        var uicmd = new UICommand(command.Label.GetString(_resourceLoader), handler, command.Id);
                        dialog.Commands.Add(uicmd);
                    }
                    switch (cmd.CommandType)
                    {
                        case DialogCommandType.Normal:
                            break;
                        case DialogCommandType.Default:
                            // If several commands have the same type, the last one wins: with
                            // Normal, Default, Default the DefaultCommandIndex is 2.
                            defaultCommandIndex = index;
                            break;
                        case DialogCommandType.Cancel:
                            cancelCommandIndex = index;
                            break;
                        default:
                            // An unknown CommandType throws after its button was already added,
                            // before the dialog is shown.
                            throw new ArgumentOutOfRangeException();
                    }

                    ++index;
                }

                if (defaultCommandIndex >= 0)
                {
                    dialog.DefaultCommandIndex = (uint)defaultCommandIndex;
                }

                if (cancelCommandIndex >= 0)
                {
                    dialog.CancelCommandIndex = (uint)cancelCommandIndex;
                }
            }

            // The flag is set only after the dialog is built and is cleared in finally, so an
            // exception from the dialog does not block later calls.
            _isShowing = true;

            try
            {
                var chosenCommand = await dialog.ShowAsync();

                var id = chosenCommand.Id;

                return id;
            }
            finally
            {
                _isShowing = false;
            }
        }

        #endregion
        #region ResourceString

        public async Task ShowResourceAsync(IStringResolver message)
        {
            var mes = message.GetString(_resourceLoader);

            await ShowAsync(mes);
        }

        public async Task ShowResourceAsync(IStringResolver message, IStringResolver title)
        {
            var mes = message.GetString(_resourceLoader);
            // Both texts are resolved before the showing guard is checked, even if the dialog is
            // then skipped.
            var ttl = title.GetString(_resourceLoader);

            await ShowAsync(mes, ttl);
        }

        public async Task<object> ShowResourceAsync(IStringResolver message, IEnumerable<IDialogCommand> commands)
        {
            var mes = message.GetString(_resourceLoader);

            var id = await ShowAsync(mes, commands);

            return id;
        }

        public async Task<object> ShowResourceAsync(IStringResolver message, IStringResolver title, IEnumerable<IDialogCommand> commands)
        {
            var mes = message.GetString(_resourceLoader);
            var ttl = title.GetString(_resourceLoader);

            var id = await ShowAsync(mes, ttl, commands);

            return id;
        }

        #endregion
        #region Resource id

        /// <summary>
        /// Wraps the id and its format arguments in a resolver and shows the result as a message
        /// with no title and no commands.
        /// </summary>
        public async Task ShowResourceAsync(string resourceId, params object[] parameters)
        {
            var message = new ResourceStringResolver(resourceId, parameters);
            await ShowResourceAsync(message);
        }

        #endregion

        #endregion
    }
}
