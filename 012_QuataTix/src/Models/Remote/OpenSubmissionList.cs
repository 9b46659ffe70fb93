/*
 * Groups the server clock, the list of submission headlines and a multi-submission flag. The list
 * is stored by reference and not copied, so changes made through Headlines or through the caller's
 * list show up on both sides.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public class OpenSubmissionList
    {
        #region Public properties

        public ServerClock ServerClock { get; }

        public List<OpenSubmissionTag> Headlines { get; }

        /// <summary>
        /// 複数提出に対応しているか
        /// </summary>
        public bool IsMultiSubmissionSupported { get; }

        #endregion

        public OpenSubmissionList(ServerClock serverClock, List<OpenSubmissionTag> headlines, bool isMultiSubmissionSupported)
        {
            ServerClock = serverClock;
            Headlines = headlines;
            IsMultiSubmissionSupported = isMultiSubmissionSupported;
        }
    }
}
