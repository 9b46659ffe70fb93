/*
 * Describes one dialog button: an id, a resolvable label, an action to invoke and its role.
 */
using System;

namespace QuataTix.Logic.Services
{
    public interface IDialogCommand
    {
        object Id { get; }
        IStringResolver Label { get; }
        Action Invoked { get; }
        DialogCommandType CommandType { get; }
    }
}
