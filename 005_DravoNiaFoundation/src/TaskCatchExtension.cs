using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Falls back on failure: when the task fails, the first handler gets its exception and its
    /// result is returned; when that handler fails too, the next one gets the new exception, and
    /// so on. The last handler's failure propagates.
    /// </summary>
    public static class TaskCatchExtension
    {
        public static async Task<T> RunAndCatch<T>(this Task<T> task, params Func<Exception, Task<T>>[] handlers)
        {
            try
            {
                return await task;
            }
            catch (Exception ex) when (handlers.Length > 0)
            {
                var rest = new Func<Exception, Task<T>>[handlers.Length - 1];
                Array.Copy(handlers, 1, rest, 0, rest.Length);
                return await handlers[0](ex).RunAndCatch(rest);
            }
        }
    }
}
