using System;

namespace QuataTix.ViewModels
{
    /// <summary>
    /// View model of a settings flyout; the flyout hands in the action that closes it.
    /// </summary>
    public interface IFlyoutViewModel
    {
        Action CloseFlyout { get; set; }
    }
}
