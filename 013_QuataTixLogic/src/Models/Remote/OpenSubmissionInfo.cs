/*
 * Read-only summary of open submissions. It holds the counts of open and unsubmitted items, the
 * message and time left of the most urgent one, and a completion check-mark flag. The static
 * AllClosed instance stands for nothing open: zero counts, a null message and time left, and no
 * check mark.
 */
using System;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// オープンしている提出物の情報を集計したもの。
    /// </summary>
    public class OpenSubmissionInfo
    {
        /// <summary>
        /// オープンしている提出物の総数を取得する。
        /// </summary>
        public int OpenCount { get; }

        /// <summary>
        /// 未提出の提出物の総数を取得する。
        /// </summary>
        public int UnsubmittedCount { get; }

        /// <summary>
        /// N/M形式であらわす提出物の文字列。
        /// もっとも急いで提出しなければならない提出物の提出物メッセージを返す。
        /// </summary>
        public string SubmissionMessage { get; }

        /// <summary>
        /// もっとも急いで提出しなければならない提出物が期限切れになるまでの時間。
        /// </summary>
        public TimeSpan? TimeLeft { get; }

        /// <summary>
        /// レイアウトマークチェックマーク（クオリティチェックのことではない）
        /// </summary>
        public bool HasCompletionCheckMark { get; }


        /// <summary>
        /// Values are stored as passed, without cross-checks, so whoever aggregates the submissions
        /// decides the counts and which item is the most urgent.
        /// </summary>
        public OpenSubmissionInfo(
            int openCount,
            int unsubmittedCount,
            string submissionMessage,
            TimeSpan? timeLeft,
            bool hasCompletionCheckMark)
        {
            OpenCount = openCount;
            UnsubmittedCount = unsubmittedCount;
            SubmissionMessage = submissionMessage;
            TimeLeft = timeLeft;
            HasCompletionCheckMark = hasCompletionCheckMark;
        }

        /// <summary>
        /// すべての提出物が閉じていることを表現するインスタンス取得する。
        /// </summary>
        public static readonly OpenSubmissionInfo AllClosed = new OpenSubmissionInfo(0, 0, null, null, false);
    }
}
