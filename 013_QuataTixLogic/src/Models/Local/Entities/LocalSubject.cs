using System;
using SQLite;

namespace QuataTix.Logic.Models.Local.Entities
{
    /// <summary>
    /// 教科に関する情報を表わします。
    /// </summary>
    [Table("Subjects")]
    public sealed class LocalSubject
    {
        /// <summary>
        /// 教科のローカルIDを取得または設定します。
        /// </summary>
        [PrimaryKey]
        public Guid LocalId { get; set; }

        /// <summary>
        /// 教科の名前を取得または設定します。
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// サーバーの名前を取得または設定します。
        /// </summary>
        [Indexed]
        public string ServerUri { get; set; }

        /// <summary>
        /// この教科が与えられたユーザーのシリアルを取得または設定します。
        /// </summary>
        [Indexed]
        public long UserSerial { get; set; }
        
        /// <summary>
        /// サーバー上における、教科のIDを取得または設定します。
        /// </summary>
        [Indexed]
        public long RemoteId { get; set; }

        /// <summary>
        /// この教科がもうなくなっていたらtrue、あるならfalseになります。コース一覧を取り寄せて持ってないコースがあったらこれをリセットして再取得、残ってたら消すという手順なので使われません。
        /// </summary>
        [Obsolete]
        public bool IsMissing { get; set; }


    }
}
