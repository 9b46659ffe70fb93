/*
 * Holds a dialog command whose caption is an IStringResolver, so the text is produced later from a
 * resource loader.
 */
using System;
using DravoNia.UI;

namespace QuataTix.Services
{
    public sealed class ResourceDialogCommand : IDialogCommand
    {
        public object Id { get; set; }
        public IStringResolver Label { get; set; }
        public Action Invoked { get; set; }
        public DialogCommandType CommandType { get; set; }
    }
}
