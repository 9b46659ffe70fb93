/*
 * Defines whether an exchanged item was sent or received, and the common shape of activity
 * entries: timestamp, direction, sender, recipients, a new-item flag and a Validate step.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using DravoNia.UI;
    using QuataTix.Models.Remote;
    using System;
    using System.Collections.Generic;

    public enum ActivityType
    {
        Sent,
        Received,
    }

    /// <summary>
    /// ActivityViewModel に共通のプロパティ
    /// </summary>
    public interface IActivityViewModel : IClickableItem
    {
        /// <summary>
        /// Header を表示するかどうか、呼び出し側が指示する
        /// </summary>
        bool WithHeader { get; set; }
        DateTimeOffset Timestamp { get; }
        ActivityType ActivityType { get; }
        RemoteUser From { get; }
        IEnumerable<RemoteUser> To { get; }
        bool IsNewItem { get; }
        void Validate();
    }
}
