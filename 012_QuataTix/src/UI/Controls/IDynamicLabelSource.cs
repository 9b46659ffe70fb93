/*
 * The label text arrives asynchronously as a string?, which permits null regardless of HasLabel.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.UI.Controls
{
    public interface IDynamicLabelSource
    {
        bool HasLabel { get; }

        Task<string?> GetLabelTextAsync(CancellationToken cancellationToken);
    }
}
