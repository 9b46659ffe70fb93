/*
 * Single-method contract that maps one object value to another.
 */
namespace DravoNia.UI.Commands
{
    public interface ICommandParameterConverter
    {
        object Convert(object value);
    }
}
