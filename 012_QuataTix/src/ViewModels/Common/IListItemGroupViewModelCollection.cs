namespace QuataTix.ViewModels.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// The groups a list page shows, loaded and kept up to date by the collection itself.
    /// </summary>
    public interface IListItemGroupViewModelCollection : IEnumerable<IListItemGroupViewModel>
    {
    }
}
