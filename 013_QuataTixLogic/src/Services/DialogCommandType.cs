/*
 * Marks a dialog button as ordinary, the default choice, or cancel.
 */
namespace QuataTix.Logic.Services
{
    public enum DialogCommandType
    {
        Normal,
        Default,
        Cancel
    }
}
