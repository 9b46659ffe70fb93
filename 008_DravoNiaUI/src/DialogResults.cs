/*
 * Builds dialog results: Cancel wraps the result type's default value with the cancelled flag set,
 * and Submit wraps the given value uncancelled.
 */
namespace DravoNia.UI
{
    public static class DialogResults
    {
        public static DialogResult<TResult> Cancel<TResult>()
        {
            return new DialogResult<TResult>(default(TResult), isCancelled: true);
        }

        public static DialogResult<TResult> Submit<TResult>(TResult result)
        {
            return new DialogResult<TResult>(result, isCancelled: false);
        }
    }
}
