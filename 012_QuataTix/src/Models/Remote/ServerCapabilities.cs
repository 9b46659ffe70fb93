/*
 * Maps a server API version number to the features the client may use. Each capability property is
 * a threshold check on ApiVersion, so any version at or above the threshold enables it. Equality
 * and hashing look only at ApiVersion. Unknown uses version -1, which fails every threshold, so
 * all features read as unsupported and the smaller video limit applies.
 */
using System;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// サーバーが持つ機能の一覧。
    /// </summary>
    public struct ServerCapabilities : IEquatable<ServerCapabilities>
    {
        public static ServerCapabilities Unknown = new ServerCapabilities(-1);
        public override bool Equals(object obj)
        {
            // For a struct, base.Equals is ValueType.Equals, which compares all instance fields.
            // Since the ApiVersion backing field is the only one, a boxed ServerCapabilities
            // compares the same way as with the typed Equals.
            return base.Equals(obj);
        }
        public bool Equals(ServerCapabilities other)
        {
            return this.ApiVersion == other.ApiVersion;
        }
        public override int GetHashCode()
        {
            return this.ApiVersion.GetHashCode();
        }
        /// <summary>
        /// Both operators go through the typed Equals, so two values are equal exactly when their
        /// ApiVersion numbers match. For example, new ServerCapabilities(12) == new
        /// ServerCapabilities(12) is true.
        /// </summary>
        public static bool operator ==(ServerCapabilities left, ServerCapabilities right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(ServerCapabilities left, ServerCapabilities right)
        {
            return !left.Equals(right);
        }

        public ServerCapabilities(long apiVersion)
        {
            this.ApiVersion = apiVersion;
        }

        internal long ApiVersion { get; }

        /// <summary>
        /// スクリーンシェアリングがサポートされているか。
        /// </summary>
        public bool IsScreenSharingSupported
        {
            // The thresholds rise with the version. For example, a server reporting 11 supports
            // every feature here up to course-wide recent files and teacher status, but not quick
            // sendback or reply status at 12, attending self study at 13, or direct upload at 17.
            get { return this.ApiVersion >= 1; }
        }

        /// <summary>
        /// スクリーンシェアリングデリゲーションがサポートされているか。
        /// </summary>
        public bool IsScreenSharingDelegationSupported
        {
            get { return this.ApiVersion >= 2; }
        }

        /// <summary>
        /// トライアル校舎設定がサポートされているか。
        /// </summary>
        public bool IsTrialSchoolEntrySupported
        {
            get { return this.ApiVersion >= 2; }
        }

        /// <summary>
        /// 書類アップロードが対応されているか。
        /// </summary>
        public bool IsDocumentAttachmentSupported
        {
            get { return this.ApiVersion >= 3; }
        }

        /// <summary>
        /// 書類提出で匿名性が使えるか。
        /// </summary>
        public bool IsSubmissionHideAuthorSupported
        {
            // No check uses 4, so versions 3 and 4 enable the same set of features.
            get { return this.ApiVersion >= 5; }
        }

        /// <summary>
        /// 授業の追加がサポートされているか。
        /// </summary>
        public bool IsCourseAddingSupported
        {
            get { return this.ApiVersion >= 6; }
        }

        /// <summary>
        /// 未読数のクリアがサポートされているか。
        /// </summary>
        public bool IsClearUnreadCountSupported
        {
            get { return this.ApiVersion >= 7; }
        }

        /// <summary>
        /// 授業コンテンツアップロードの際に教材箱のフォルダを指定できるか。
        /// </summary>
        public bool IsMaterialBoxUploadDestinationSelectable
        {
            get { return this.ApiVersion >= 8; }
        }

        /// <summary>
        /// 一つの課題に複数提出できる。
        /// </summary>
        public bool IsMultiSubmissionSupported
        {
            get { return this.ApiVersion >= 10; }
        }

        /// <summary>
        /// 授業内の最近提出された書類一覧が取得できる。
        /// </summary>
        public bool CanGetAllRecentlySubmittedFilesInCourse
        {
            get { return this.ApiVersion >= 11; }
        }
        /// <summary>
        /// 授業の先生の状態が通知される。
        /// </summary>
        public bool IsTeacherStatusWatchable
        {
            get { return this.ApiVersion >= 11; }
        }

        /// <summary>
        /// 送信し直しができるか。
        /// </summary>
        public bool IsQuickSendbackSupported
        {
            get { return this.ApiVersion >= 12; }
        }

        /// <summary>
        /// 返信ステータス機能がサポートされているか。
        /// </summary>
        public bool IsReplyStatusSupported
        {
            get { return this.ApiVersion >= 12; }
        }

        /// <summary>
        /// 授業への取り組みを開始する機能があるか。
        /// </summary>
        public bool IsAttendingSelfStudySupported
        {
            get { return this.ApiVersion >= 13; }
        }

        /// <summary>
        /// 教材箱に直接アップロードできるか。
        /// </summary>
        public bool IsDirectUploadToMaterialsSupported
        {
            get { return this.ApiVersion >= 17; }
        }

        /// <summary>
        /// 最大の動画ファイルサイズ。
        /// </summary>
        public Tuple<long, string> GetMaxVideoFileBytes()
        {
            // Returns the byte limit with a matching display label in decimal units: 1,000,000,000
            // bytes shown as 1GB from version 12, otherwise 400,000,000 bytes shown as 400MB.
            if (this.ApiVersion >= 12)
            {
                // The product is evaluated left to right: 1000*1000 fits in int, and the L suffix
                // on the last factor makes the final multiplication long.
                return Tuple.Create(1000 * 1000 * 1000L, "1GB");
            }
            else
            {
                return Tuple.Create(400 * 1000 * 1000L, "400MB");
            }
        }
    }
}
