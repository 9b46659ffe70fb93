/*
 * Carries the result of fetching open submissions: the server's clock, the headline list and the
 * multi-submission flag. The list is kept as the same object that was passed in, so later changes
 * to it show through.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Remote;

public class OpenSubmissionList
{
    public ServerClock ServerClock { get; }

    public List<OpenSubmissionTag> Headlines { get; }

    public bool IsMultiSubmissionSupported { get; }

    public OpenSubmissionList(ServerClock serverClock, List<OpenSubmissionTag> headlines, bool isMultiSubmissionSupported)
    {
        this.ServerClock = serverClock;
        this.Headlines = headlines;

        IsMultiSubmissionSupported = isMultiSubmissionSupported;
    }
}
