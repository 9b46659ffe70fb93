/*
 * Describes a dialog command by its id, a label that a resource loader resolves later, the action
 * run when it is invoked, and its type.
 */
using System;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services
{
    public sealed class ResourceDialogCommand : IDialogCommand
    {
        public object Id { get; set; }
        public IStringResolver Label { get; set; }
        public Action Invoked { get; set; }
        public DialogCommandType CommandType { get; set; }
    }
}
