using QuataTix.ViewModels.CourseManagement;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel
    {
        /// <summary>
        /// The desktop's course tool panel, handed in at construction; the edit view hosts it in its reserve panel.
        /// </summary>
        public ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel => _courseManagementToolPanelViewModel;
    }
}
