/*
 * Wraps one user's attendance entry as a bindable view model, with a fixed Id and a user and
 * status that raise change notifications. It also defines the ordering that
 * UserAttendanceCollection.UpdateOrder sorts by.
 */
using System;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.Mvvm;

namespace QuataTix.Logic.ViewModels.CourseManagement
{
    public sealed class UserAttendanceViewModel : BindableBase, IComparable<UserAttendanceViewModel>
    {
        private RemoteUser _user;
        private RemoteUserStatus _status;

        public UserAttendanceViewModel(Models.UserStatusInfo userStatusInfo)
        {
            this.Id = userStatusInfo.Id;
            this.User = userStatusInfo.User;
            this.Status = userStatusInfo.Status;
        }

        public long Id { get; }

        public RemoteUser User
        {
            get { return this._user; }
            private set { this.SetProperty(ref this._user, value); }
        }

        public RemoteUserStatus Status
        {
            get { return this._status; }
            private set { this.SetProperty(ref this._status, value); }
        }

        /// <summary>
        /// An update for a different Id is ignored. A null User keeps the current user, while
        /// Status is always replaced.
        /// </summary>
        public void Update(Models.UserStatusInfo userStatusInfo)
        {
            if (userStatusInfo.Id != this.Id)
            {
                return;
            }
            if (userStatusInfo.User != null)
            {
                this.User = userStatusInfo.User;
            }
            this.Status = userStatusInfo.Status;
        }

        /// <summary>
        /// Teachers sort first. Next comes ordinal order of the sign-in local part, then entries
        /// with a local part before those without one, and finally Id. For example, a student "amy"
        /// sorts after a teacher "zed", and two users with no user data sort by Id, so 3 comes
        /// before 7.
        /// </summary>
        public int CompareTo(UserAttendanceViewModel right)
        {
            var left = this;
            var isTeacherLeft = left.User?.Role == Role.Teacher;
            var isTeacherRight = right.User?.Role == Role.Teacher;
            if (isTeacherLeft && !isTeacherRight)
            {
                return -1;
            }
            if (!isTeacherLeft && isTeacherRight)
            {
                return 1;
            }
            var localPartLeft = left.User?.SignInId.LocalPart;
            var localPartRight = right.User?.SignInId.LocalPart;
            if ((localPartLeft != null) && (localPartRight != null))
            {
                return string.Compare(localPartLeft, localPartRight, StringComparison.Ordinal);
            }
            if (localPartLeft != null)
            {
                return -1;
            }
            if (localPartRight != null)
            {
                return 1;
            }
            return left.Id.CompareTo(right.Id);
        }
    }
}
