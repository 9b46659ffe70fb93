/*
 * Both methods are synchronous and return nothing, so callers cannot observe completion.
 */
namespace QuataTix.UI.Controls
{
    public interface ISupportPreloading
    {
        void CancelPrepareLoading();

        void PrepareLoading();
    }
}
