/*
 * Settable data holder for one dialog button; the explicit interface Label wraps the plain string
 * in a new StaticStringProvider on every read.
 */
using System;

namespace QuataTix.Logic.Services
{
    public sealed class DialogCommand : IDialogCommand
    {
        public object Id { get; set; }
        public Action Invoked { get; set; }
        public DialogCommandType CommandType { get; set; }
        public string Label { get; set; }
        IStringResolver IDialogCommand.Label => new StaticStringProvider(Label);
    }
}
