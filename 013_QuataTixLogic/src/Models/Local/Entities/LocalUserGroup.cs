using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// ユーザーグループに関する情報を表わします。
    /// </summary>
    [Table("UserGroups")]
    public sealed class LocalUserGroup
    {
        /// <summary>
        /// ユーザーグループのローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// ユーザーグループの名前を取得または設定します。
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// サーバーの名前を取得または設定します。
        /// </summary>
        [Indexed]
        public string ServerUri { get; set; }

        /// <summary>
        /// このユーザーグループが与えられたユーザーのシリアルを取得、または設定します。
        /// </summary>
        [Indexed]
        public long UserSerial { get; set; }
        
        /// <summary>
        /// サーバー上におけるユーザーグループのIDを取得または設定します。
        /// </summary>
        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// このユーザーグループがもうなくなっていたらtrue、あるならfalseになります。コース一覧を取り寄せて持ってないコースがあったらこれをリセットして再取得、残ってたら消すという手順なので使われません。
        /// </summary>
        [Obsolete]
        public bool IsMissing { get; set; }
    }
}
