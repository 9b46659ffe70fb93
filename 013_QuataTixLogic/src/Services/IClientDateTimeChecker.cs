/*
 * Validates the client's date and time, either returning a bool or ensuring it is correct.
 */
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface IClientDateTimeChecker
    {
        Task EnsureCorrectAsync();

        Task<bool> CheckAsync();
    }
}
