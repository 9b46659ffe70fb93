/*
 * Turns a raw timeline entry into the view model for its entry type, casting EntryValue to the
 * value class that matches that type. Share, Submission and Reply entries receive the full set of
 * dependencies, including the preview function. Assignment entries need only the clock and the
 * resource loader. A null return means "show nothing", so callers must skip null results.
 */
using System;
using DravoNia.UI;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.Services.Sessions;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public static class Timeline2EntryViewModelFactory
    {
        public static ITimeline2EntryViewModel TryCreate(Timeline2Entry entry, bool isNewItem,
            ServerClock serverClock, INoteSession noteSession, IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory, ICardClipViewModelFactory clipViewModelFactory,
            Func<DocumentPreviewDialogArgs, System.Threading.Tasks.Task> documentPreviewFunc)
        {
            switch (entry.EntryType)
            {
                case Timeline2EntryType.Share:
                    // A direct cast throws InvalidCastException if EntryValue does not match
                    // EntryType.
                    return new ShareTimeline2EntryViewModel(
                        entry.Id, entry.Timestamp, entry.ActivityType,
                        (ShareTimeline2EntryValue)entry.EntryValue, isNewItem,
                        serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory,
                        documentPreviewFunc);
                case Timeline2EntryType.Assignment:
                    var ass = (AssignmentTimeline2EntryValue)entry.EntryValue;
                    // An empty message with no expiry gives null. A non-empty message creates the
                    // entry even with a null expiry.
                    if (string.IsNullOrEmpty(ass.Message) && ass.Expiry == null)
                        return null; // 表示項目がないものは作らない
                    return new AssignmentTimeline2EntryViewModel(
                        entry.Id, entry.Timestamp, entry.ActivityType, ass, isNewItem,
                        serverClock, resourceLoader);
                // Same cast rule as Share, with the value treated as
                // SubmissionTimeline2EntryValue.
                case Timeline2EntryType.Submission:
                    return new SubmissionTimeline2EntryViewModel(
                        entry.Id, entry.Timestamp, entry.ActivityType,
                        (SubmissionTimeline2EntryValue)entry.EntryValue, isNewItem,
                        serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory,
                        documentPreviewFunc);
                // Reply entries are built with the same dependencies as submissions.
                case Timeline2EntryType.Reply:
                    return new ReplyTimeline2EntryViewModel(
                        entry.Id, entry.Timestamp, entry.ActivityType,
                        (ReplyTimeline2EntryValue)entry.EntryValue, isNewItem,
                        serverClock, noteSession, resourceLoader, safeCommandFactory, clipViewModelFactory,
                        documentPreviewFunc);
                default:
                    return null; // 未知の要素は表示をスキップする
            }
        }
    }
}
