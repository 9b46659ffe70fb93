/*
 * A settable dialog button description whose explicit Label getter wraps the current string in a
 * new StaticStringProvider on each access.
 */
using System;

namespace QuataTix.Services
{
    public sealed class DialogCommand : IDialogCommand
    {
        public object Id { get; set; }
        public Action Invoked { get; set; }
        public DialogCommandType CommandType { get; set; }
        public string Label { get; set; }
        IStringResolver IDialogCommand.Label { get { return new StaticStringProvider(Label); } }
    }
}
