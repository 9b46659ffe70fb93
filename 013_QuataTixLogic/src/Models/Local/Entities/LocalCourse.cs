using System;
using QuataTix.Logic.Models.Helpers;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// コースに関する情報を表わします。
    /// </summary>
    [Table("Courses")]
    public sealed class LocalCourse
    {
        /// <summary>
        /// コースのローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// サーバーの名前を取得または設定します。
        /// </summary>
        [Indexed]
        public string ServerUri { get; set; }

        /// <summary>
        /// このコースを作成したユーザーのシリアルを取得、または設定します。
        /// </summary>
        [Indexed]
        public long UserSerial { get; set; }


        /// <summary>
        /// サーバー上における、コースのIDを取得または設定します。
        /// </summary>
        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// このコースの教科のローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalSubjectId { get; set; }

        /// <summary>
        /// このコースのユーザーグループのローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalUserGroupId { get; set; }

        /// <summary>
        /// 自分のサーバーではないかを取得または設定します。
        /// </summary>
        public bool IsMissing { get; set; }

        /// <summary>
        /// 自分が持っているコースかを取得または設定します。ローカルが持っていないのに自分が持っているコースというのがありえるため、言語としては不正だが。
        /// </summary>
        public bool IsOwn { get; set; }

        /// <summary>
        /// 学校にあるコースかどうかを取得または設定します。
        /// </summary>
        public bool InSchool { get; set; }

        /// <summary>
        /// コースが作成された日時を取得または設定します。
        /// </summary>
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// コースがアーカイブされているかどうかを取得または設定します。
        /// </summary>
        public bool IsArchive { get; set; }
    }
}
