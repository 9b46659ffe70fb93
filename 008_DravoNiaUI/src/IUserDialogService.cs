/*
 * Factory contract that creates an IUserDialog from a string view token.
 */
namespace DravoNia.UI
{
    public interface IUserDialogService
    {
        IUserDialog CreateDialog(string viewToken);
    }
}
