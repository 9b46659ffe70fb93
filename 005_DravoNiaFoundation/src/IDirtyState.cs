/*
 * Dirty-flag contract: read IsDirty, set it with SetDirty and clear it with ClearDirty.
 */
namespace DravoNia.Foundation
{
    public interface IDirtyState
    {
        bool IsDirty { get; }
        void SetDirty();
        void ClearDirty();
    }
}
