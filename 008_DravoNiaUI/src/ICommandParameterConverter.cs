/*
 * Single-method contract mapping one object to another via Convert.
 */
namespace DravoNia.UI
{
    public interface ICommandParameterConverter
    {
        object Convert(object value);
    }
}
