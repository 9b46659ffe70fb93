using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// ノートに関する情報を表わします。
    /// </summary>
    [Table("Notes")]
    public sealed class LocalNote
    {
        /// <summary>
        /// ノートのローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// サーバーの名前を取得または設定します。
        /// </summary>
        [Indexed]
        public string ServerUri { get; set; }

        /// <summary>
        /// このノートが与えられたユーザーのシリアルを取得、または設定します。
        /// </summary>
        [Indexed]
        public long UserSerial { get; set; }


        /// <summary>
        /// サーバー上における、ノートのIDを取得または設定します。
        /// </summary>
        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// このノートがぶら下がっているコースのローカルIDを取得または設定します。
        /// </summary>
        [Indexed]
        public Guid LocalCourseId { get; set; }

        /// <summary>
        /// このノートの名前を取得または設定します。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 既知の最新バージョンを取得または設定します。ローカルの最新版がこれ以下ならオンラインアップデートが走ります。
        /// </summary>
        public long Version { get; set; }

        /// <summary>
        /// このノートがもうサーバー上にはないかを取得または設定します。
        /// </summary>
        public bool IsMissing { get; set; }

        /// <summary>
        /// 所有者がこのノートを内容ごと書き換えたかを取得または設定します。
        /// </summary>
        public bool IsModified { get; set; }


        /// <summary>
        /// このノートがオンラインで最後に編集された日時を取得または設定します。
        /// </summary>
        public DateTime ModifiedAt { get; set; }

        /// <summary>
        /// このノートがサーバー上で削除されたかを取得または設定します。
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// このノートが最後にアクセスされた日時を取得または設定します。
        /// </summary>
        public DateTime LastAccessedAt { get; set; }

        /// <summary>
        /// ノートの順序を表します。値が小さい方から順に表示されます。
        /// </summary>
        public int Order { get; set; }


        /// <summary>
        /// ノートがConflicted状態かどうかを取得または設定します。
        /// </summary>
        public bool IsConflicted { get; set; }

        /// <summary>
        /// ノートが強制アップロード状態かどうかを取得または設定します。
        /// </summary>
        public bool ForceUpload { get; set; }

        /// <summary>
        /// ノートの強制アップロード要求日を取得または設定します。
        /// </summary>
        public DateTime ForceUploadRequestAt { get; set; }

        /// <summary>
        /// サーバーにアップロードしはじめた日時を取得または設定します。
        /// </summary>
        public DateTime Uploading { get; set; }

    }
}
