/*
 * Turns the server's API version number into feature flags. Each flag becomes true once the
 * version reaches its threshold, so a higher version turns on every lower flag. Unknown uses -1,
 * which leaves all flags false and selects the smaller video limit.
 */
using System;

namespace QuataTix.Logic.Models.Remote;

public struct ServerCapabilities : IEquatable<ServerCapabilities>
{
    public static ServerCapabilities Unknown = new ServerCapabilities(-1L);

    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public bool Equals(ServerCapabilities other)
    {
        // Equality and the hash use only ApiVersion, the struct's sole state.
        return ApiVersion == other.ApiVersion;
    }

    public override int GetHashCode()
    {
        return ApiVersion.GetHashCode();
    }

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
        ApiVersion = apiVersion;
    }

    internal long ApiVersion { get; }

    public bool IsScreenSharingSupported => ApiVersion >= 1;

    public bool IsScreenSharingDelegationSupported => ApiVersion >= 2;

    public bool IsTrialSchoolEntrySupported => ApiVersion >= 2;

    public bool IsDocumentAttachmentSupported => ApiVersion >= 3;

    public bool IsSubmissionHideAuthorSupported => ApiVersion >= 5;

    public bool IsCourseAddingSupported => ApiVersion >= 6;

    public bool IsClearUnreadCountSupported => ApiVersion >= 7;

    public bool IsMaterialBoxUploadDestinationSelectable => ApiVersion >= 8;

    public bool IsMultiSubmissionSupported => ApiVersion >= 10;

    public bool CanGetAllRecentlySubmittedFilesInCourse => ApiVersion >= 11;

    public bool IsTeacherStatusWatchable => ApiVersion >= 11;

    public bool IsQuickSendbackSupported => ApiVersion >= 12;

    public Tuple<long, string> GetMaxVideoFileBytes()
    {
        // Version 12 and above allow 1,000,000,000 bytes with the label "1GB". Version 11 or
        // Unknown, for example, get 400,000,000 bytes and "400MB". The label travels with the byte
        // count, so the two stay in step.
        if (ApiVersion >= 12) return Tuple.Create(1000000000L, "1GB");
        return Tuple.Create(400000000L, "400MB");
    }
}
