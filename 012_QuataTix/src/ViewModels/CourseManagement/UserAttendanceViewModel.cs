/*
 * Represents one attendance row built from a UserStatusInfo. Id is fixed at construction; User and
 * Status have private setters and change afterward only through Update, which accepts data only
 * for the same Id. CompareTo defines the row order: teachers first, then by ordinal sign-in local
 * part, then by Id.
 */
using System;
using QuataTix.Models;
using QuataTix.Models.Remote;
using Prism.Mvvm;

namespace QuataTix.ViewModels.CourseManagement
{
    /// <summary>
    /// 出欠データを表現します。
    /// </summary>
    public sealed class UserAttendanceViewModel :
        BindableBase, IComparable<UserAttendanceViewModel>
    {
        #region フィールド

        private RemoteUser _user;
        private RemoteUserStatus _status;

        #endregion

        #region 初期化

        /// <summary>
        /// 指定したユーザーの出欠ステータスから出欠データを初期化します。
        /// </summary>
        /// <param name="userStatusInfo">ユーザーの出欠ステータス</param>
        public UserAttendanceViewModel(UserStatusInfo userStatusInfo)
        {
            Id = userStatusInfo.Id;
            User = userStatusInfo.User;
            Status = userStatusInfo.Status;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 出欠情報の ID を取得します。
        /// </summary>
        public long Id { get; }

        /// <summary>
        /// ユーザーを取得または設定します。
        /// </summary>
        public RemoteUser User
        {
            get { return _user; }
            private set { SetProperty(ref _user, value); }
        }

        /// <summary>
        /// 出欠ステータスを取得または設定します。
        /// </summary>
        public RemoteUserStatus Status
        {
            get { return _status; }
            private set { SetProperty(ref _status, value); }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 指定した出欠ステータスの内容となるように情報を更新します。
        /// </summary>
        /// <param name="userStatusInfo">新たな出欠ステータス</param>
        public void Update(UserStatusInfo userStatusInfo)
        {
            // Info for another Id is ignored, so an update for a different row leaves this one
            // untouched.
            if (userStatusInfo.Id != Id)
            {
                return;
            }

            // A null User keeps the current user, while Status is always overwritten, so a
            // status-only update leaves the user in place.
            if (userStatusInfo.User != null)
            {
                User = userStatusInfo.User;
            }

            Status = userStatusInfo.Status;
        }

        #endregion

        #region IComparable<UserAttendanceViewModel>

        /// <summary>
        /// 指定した <see cref="UserAttendanceViewModel"/> と現在のインスタンスの順序位置を比較します。
        /// </summary>
        /// <param name="right">比較する <see cref="UserAttendanceViewModel"/></param>
        /// <returns>
        /// 負の値: 現在のインスタンスは <paramref name="right"/> より前。
        /// 値が <c>0</c>: 現在のインスタンスは <paramref name="right"/> と同等。
        /// 正の値: 現在のインスタンスは <paramref name="right"/> より後。
        /// </returns>
        public int CompareTo(UserAttendanceViewModel right)
        {
            var left = this;
            // A null User yields a null role, which never equals Role.Teacher, so such a row
            // counts as not a teacher.
            var leftIsTeacher = left.User?.Role == Role.Teacher;
            var rightIsTeacher = right.User?.Role == Role.Teacher;
            if (leftIsTeacher && !rightIsTeacher)
            {
                return -1;
            }
            if (!leftIsTeacher && rightIsTeacher)
            {
                return 1;
            }

            // A row with a null User gets a null name here, and so does any user whose LocalPart
            // is null.
            var leftSignInName = left.User?.SignInId.LocalPart;
            var rightSignInName = right.User?.SignInId.LocalPart;
            if (leftSignInName != null && rightSignInName != null)
            {
                // Ordinal comparison goes by character code, so uppercase sorts before lowercase:
                // "Z01" comes before "a01".
                return string.Compare(leftSignInName, rightSignInName, StringComparison.Ordinal);
            }
            if (leftSignInName != null)
            {
                return -1;
            }
            if (rightSignInName != null)
            {
                return 1;
            }
            // Reached only when neither row has a name and both share the same teacher status; for
            // Ids 3 and 8 it returns a negative value.
            return left.Id.CompareTo(right.Id);
        }

        #endregion
    }
}
