/*
 * Orders submission view models for preview lists and picks one of four orderings for each preview
 * mode. Each comparer chains tie-breakers and returns the first nonzero result. The private static
 * helpers supply the shared steps: document presence, teacher role, sort key and sign-in local
 * part. The comparers keep no state, so one instance of each lives in a static field and
 * GetOrderComparer hands out those same instances on every call.
 */
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using System;
using System.Collections.Generic;

namespace QuataTix.ViewModels.DataExchange
{
    public static class SubmitDocumentOrderComparers
    {

        /// <summary>
        /// One shared instance per ordering; since Compare reads only its arguments, these can be
        /// reused by any number of sorts at once.
        /// </summary>
        private static readonly OrderByTimestampAscending ByTimestampAscending = new OrderByTimestampAscending();

        private static readonly OrderByTimestampDescending ByTimestampDescending = new OrderByTimestampDescending();

        private static readonly OrderByBySignInId BySignInId = new OrderByBySignInId();

        private static readonly OrderByShuffleTimestampAscending ByShuffleTimestampAscending = new OrderByShuffleTimestampAscending();

        /// <summary>
        /// Default ordering: items with a document first, then non-teachers before teachers, then
        /// earlier timestamps, then in-submission items, then sort key, then sign-in local part.
        /// </summary>
        private sealed class OrderByTimestampAscending : IComparer<ISubmitDocumentViewModel>
        {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y)
            {
                int result = CompareSubmissionStatus(x, y);
                if (result != 0)
                {
                    return result;
                }

                result = CompareRole(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                // Example: x at 10:00 and y at 09:00 gives a positive result, so y sorts first;
                // equal timestamps, or both missing, fall through to the next key.
                if (x.DocumentTimestamp.HasValue)
                {
                    if (y.DocumentTimestamp.HasValue)
                    {
                        result = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value);
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    // 日時が無い場合は、末尾に移す
                    if (y.DocumentTimestamp.HasValue)
                    {
                        return 1;
                    }
                }

                // Applies only when timestamps tie or are both absent; items with InSubmission set
                // come before those without.
                if (x.InSubmission && !y.InSubmission) return -1;
                if (!x.InSubmission && y.InSubmission) return 1;

                result = CompareSortKey(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                // Last key; items equal on every key compare as 0, and their relative order is
                // then up to the sort algorithm the caller uses.
                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// Puts timestamp first and never looks at HasDocument; role, sort key and sign-in id only
        /// break ties left after timestamp and InSubmission.
        /// </summary>
        private sealed class OrderByShuffleTimestampAscending : IComparer<ISubmitDocumentViewModel>
        {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y)
            {
                if (x.DocumentTimestamp.HasValue)
                {
                    if (y.DocumentTimestamp.HasValue)
                    {
                        int timeResult = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value);
                        if (timeResult != 0)
                        {
                            return timeResult;
                        }
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    // 日時が無い場合は、末尾に移す
                    if (y.DocumentTimestamp.HasValue)
                    {
                        return 1;
                    }
                }

                if (x.InSubmission && !y.InSubmission) return -1;
                if (!x.InSubmission && y.InSubmission) return 1;

                int result = CompareRole(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                result = CompareSortKey(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }


        /// <summary>
        /// Same key chain as the ascending comparer except that timestamps run newest first.
        /// </summary>
        private sealed class OrderByTimestampDescending : IComparer<ISubmitDocumentViewModel>
        {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y)
            {
                int result = CompareSubmissionStatus(x, y);
                if (result != 0)
                {
                    return result;
                }

                result = CompareRole(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                if (x.DocumentTimestamp.HasValue)
                {
                    if (y.DocumentTimestamp.HasValue)
                    {
                        // Negating flips the sign, e.g. x at 10:00 and y at 09:00 gives 1, which
                        // becomes -1, so x sorts first.
                        result = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value) * -1;
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        // The missing-timestamp branches are not negated, so items without a
                        // timestamp stay at the end in this ordering too.
                        return -1;
                    }
                }
                else
                {
                    // 日時が無い場合は、末尾に移す
                    if (y.DocumentTimestamp.HasValue)
                    {
                        return 1;
                    }
                }

                if (x.InSubmission && !y.InSubmission) return -1;
                if (!x.InSubmission && y.InSubmission) return 1;

                result = CompareSortKey(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// Ignores timestamps, document presence and submission state; orders non-teachers before
        /// teachers, then by sort key, then by sign-in local part.
        /// </summary>
        private sealed class OrderByBySignInId : IComparer<ISubmitDocumentViewModel>
        {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y)
            {
                int result = CompareRole(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                result = CompareSortKey(x.Publisher, y.Publisher);
                if (result != 0)
                {
                    return result;
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// A null user, a null SignInId or a null LocalPart all count as missing and sort after
        /// present values. Comparison is ordinal, so it is case-sensitive and independent of
        /// culture, e.g. "B" sorts before "a".
        /// </summary>
        private static int CompareSingInId(RemoteUser left, RemoteUser right)
        {
            string leftValue = left?.SignInId?.LocalPart;
            string rightValue = right?.SignInId?.LocalPart;

            if (leftValue == null && rightValue == null)
            {
                return 0;
            }

            if (leftValue == null)
            {
                return 1;
            }

            if (rightValue == null)
            {
                return -1;
            }

            return string.Compare(leftValue, rightValue, StringComparison.Ordinal);
        }

        /// <summary>
        /// A null user counts as non-teacher. Returning 1 when only the left side is a teacher
        /// places teachers after all other users in every comparer that uses this step.
        /// </summary>
        private static int CompareRole(RemoteUser left, RemoteUser right)
        {
            bool leftIsInstructor = left?.Role == Role.Teacher;
            bool rightIsInstructor = right?.Role == Role.Teacher;

            if (leftIsInstructor && !rightIsInstructor)
            {
                return 1;
            }
            else if (!leftIsInstructor && rightIsInstructor)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Items whose HasDocument is true come before those where it is false; equal states return
        /// 0 so later keys decide.
        /// </summary>
        private static int CompareSubmissionStatus(ISubmitDocumentViewModel left, ISubmitDocumentViewModel right)
        {
            if (left.HasDocument && !right.HasDocument)
            {
                return -1;
            }
            if (!left.HasDocument && right.HasDocument)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Null and empty keys are treated alike and placed after any non-empty key; two empty keys
        /// tie.
        /// </summary>
        private static int CompareSortKey(RemoteUser left, RemoteUser right)
        {
            string leftSortKey = left.SortKey;
            string rightSortKey = right.SortKey;

            if (string.IsNullOrEmpty(leftSortKey) && string.IsNullOrEmpty(rightSortKey))
            {
                return 0;
            }

            if (string.IsNullOrEmpty(leftSortKey))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(rightSortKey))
            {
                return -1;
            }

            // Uses the current culture, so the order of non-empty keys follows the culture active
            // on the calling thread.
            return string.Compare(leftSortKey, rightSortKey, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Maps a preview mode to its shared comparer; any mode not listed, including
        /// OrderByTimestampAscending itself, falls to the default ascending ordering.
        /// </summary>
        public static IComparer<ISubmitDocumentViewModel> GetOrderComparer(SubmissionPreviewMode previewMode)
        {
            switch (previewMode)
            {
                case SubmissionPreviewMode.OrderByTimestampDescending:
                    return ByTimestampDescending;
                case SubmissionPreviewMode.OrderBySignInId:
                    return BySignInId;
                // SuppressName selects the ordering that puts timestamps first.
                case SubmissionPreviewMode.SuppressName:
                    return ByShuffleTimestampAscending;
                default:
                    return ByTimestampAscending;
            }
        }
    }
}
