using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Views
{
    /// <summary>
    /// ノート一覧表示用のコースに関する情報を表わします。
    /// </summary>
    public sealed class LocalCourseView
    {
        /// <summary>
        /// ローカルコースID
        /// </summary>
        public Guid LocalCourseId { get; set; }

        /// <summary>
        /// サーバーコースID
        /// </summary>
        public long RemoteCourseId { get; set; }

        /// <summary>
        /// ローカル教科ID
        /// </summary>
        public Guid LocalSubjectId { get; set; }

        /// <summary>
        /// サーバー教科ID
        /// </summary>
        public long RemoteSubjectId { get; set; }

        /// <summary>
        /// 教科名
        /// </summary>
        public string SubjectName { get; set; }

        /// <summary>
        ///  ローカルユーザーグループID
        /// </summary>
        public Guid LocalUserGroupId { get; set; }

        /// <summary>
        ///  サーバーユーザーグループID
        /// </summary>
        public long RemoteUserGroupId { get; set; }

        /// <summary>
        /// ユーザーグループ名
        /// </summary>
        public string UserGroupName { get; set; }

        /// <summary>
        /// 自分で作ったコースかどうかを取得または設定します。
        /// </summary>
        public bool IsOwn { get; set; }

        /// <summary>
        /// コースが作られた日時を取得または設定します。
        /// </summary>
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// コースがアーカイブか取得または設定します。
        /// </summary>
        public bool IsArchive { get; set; }
    }
}
