#region

// ReSharper disable InconsistentNaming

#endregion

namespace DravoNia.Foundation
{
    /// <summary>
    /// Requests cancellation of an operation.
    /// </summary>
    public interface ICancellable
    {
        void Cancel();
    }
}
