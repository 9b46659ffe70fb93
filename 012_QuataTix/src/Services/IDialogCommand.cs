using System;

namespace QuataTix.Services
{
    /// <summary>
    /// Specifies command type.
    /// </summary>
    public enum DialogCommandType
    {
        /// <summary>
        /// No special meanings.
        /// </summary>
        Normal,

        /// <summary>
        /// Default selection command.
        /// </summary>
        Default,

        /// <summary>
        /// Equivalent of cancel operation.
        /// </summary>
        Cancel,
    }

    /// <summary>
    /// Specifies dialog symantic command for <see cref="IMessageDialogService"/>.
    /// </summary>
    public interface IDialogCommand
    {
        /// <summary>
        /// Unique command id.
        /// </summary>
        object Id { get; }

        /// <summary>
        /// Command label.
        /// </summary>
        IStringResolver Label { get; }

        /// <summary>
        /// Behavior to be invoked.
        /// </summary>
        Action Invoked { get; }

        /// <summary>
        /// Type of command.
        /// </summary>
        DialogCommandType CommandType { get; }
    }
}
