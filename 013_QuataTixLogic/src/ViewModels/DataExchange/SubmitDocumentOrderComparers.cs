/*
 * Supplies the sort order for submitted documents, selected by preview mode. Each comparer chains
 * tie-breakers: teacher role first, document timestamp, in-submission before the rest, and finally
 * the ordinal local part of the sign-in id. They differ in which key leads and in which direction
 * time runs. The comparers hold no state, so GetOrderComparer returns one shared static instance
 * per order. Null publishers and missing timestamps are handled inside the comparisons, not
 * rejected.
 */
using System;
using System.Collections.Generic;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;

namespace QuataTix.Logic.ViewModels.DataExchange {
    public static class SubmitDocumentOrderComparers {
        /// <summary>
        /// Teachers first, then oldest timestamp, then in-submission, then sign-in id.
        /// </summary>
        private sealed class OrderByTimestampAscending : IComparer<ISubmitDocumentViewModel> {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y) {
                {
                    var compareRoleResult = CompareRole(x.Publisher, y.Publisher);
                    if (compareRoleResult != 0) {
                        return compareRoleResult;
                    }
                }

                // Documents with a timestamp come before those without. When both lack one or
                // their times are equal, in-submission documents go before the rest.
                if (x.DocumentTimestamp.HasValue) {
                    if (y.DocumentTimestamp.HasValue) {
                        var compareTimeResult = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value);
                        if (compareTimeResult != 0) {
                            return compareTimeResult;
                        }
                    } else {
                        return -1;
                    }
                } else if (y.DocumentTimestamp.HasValue) {
                    return 1;
                }

                if (x.InSubmission && (!y.InSubmission)) {
                    return -1;
                }
                if ((!x.InSubmission) && y.InSubmission) {
                    return 1;
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// Unlike the other orders, timestamp and in-submission lead here and role only breaks
        /// ties. Teachers are therefore not grouped at the top.
        /// </summary>
        private sealed class OrderByShuffleTimestampAscending : IComparer<ISubmitDocumentViewModel> {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y) {
                if (x.DocumentTimestamp.HasValue) {
                    if (y.DocumentTimestamp.HasValue) {
                        var compareTimeResult = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value);
                        if (compareTimeResult != 0) {
                            return compareTimeResult;
                        }
                    } else {
                        return -1;
                    }
                } else if (y.DocumentTimestamp.HasValue) {
                    return 1;
                }

                if (x.InSubmission && (!y.InSubmission)) {
                    return -1;
                }
                if ((!x.InSubmission) && y.InSubmission) {
                    return 1;
                }

                {
                    var compareRoleResult = CompareRole(x.Publisher, y.Publisher);
                    if (compareRoleResult != 0) {
                        return compareRoleResult;
                    }
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// Newest first, but a document without a timestamp still sorts after those with one rather
        /// than before them.
        /// </summary>
        private sealed class OrderByTimestampDescending : IComparer<ISubmitDocumentViewModel> {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y) {
                {
                    var compareRoleResult = CompareRole(x.Publisher, y.Publisher);
                    if (compareRoleResult != 0) {
                        return compareRoleResult;
                    }
                }

                if (x.DocumentTimestamp.HasValue) {
                    if (y.DocumentTimestamp.HasValue) {
                        // Negating the comparison reverses time order only. The null-timestamp
                        // branches below are not negated.
                        var compareTimeResult = DateTimeOffset.Compare(x.DocumentTimestamp.Value, y.DocumentTimestamp.Value) * -1;
                        if (compareTimeResult != 0) {
                            return compareTimeResult;
                        }
                    } else {
                        return -1;
                    }
                } else if (y.DocumentTimestamp.HasValue) {
                    return 1;
                }

                if (x.InSubmission && (!y.InSubmission)) {
                    return -1;
                }
                if ((!x.InSubmission) && y.InSubmission) {
                    return 1;
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }

        /// <summary>
        /// Timestamps and in-submission state are ignored: only role, then sign-in id.
        /// </summary>
        private sealed class OrderByBySignInId : IComparer<ISubmitDocumentViewModel> {
            public int Compare(ISubmitDocumentViewModel x, ISubmitDocumentViewModel y) {
                {
                    var compareRoleResult = CompareRole(x.Publisher, y.Publisher);
                    if (compareRoleResult != 0) {
                        return compareRoleResult;
                    }
                }

                return CompareSingInId(x.Publisher, y.Publisher);
            }
        }


        /// <summary>
        /// Shared single instances, returned by GetOrderComparer.
        /// </summary>
        private static readonly OrderByTimestampAscending ByTimestampAscending = new OrderByTimestampAscending();
        private static readonly OrderByTimestampDescending ByTimestampDescending = new OrderByTimestampDescending();
        private static readonly OrderByBySignInId BySignInId = new OrderByBySignInId();
        private static readonly OrderByShuffleTimestampAscending ByShuffleTimestampAscending = new OrderByShuffleTimestampAscending();

        /// <summary>
        /// A null user, a null SignInId and a null LocalPart all count as missing, and missing
        /// sorts after present. The comparison is ordinal, so "B" (66) sorts before "a" (97).
        /// </summary>
        private static int CompareSingInId(RemoteUser left, RemoteUser right) {
            var leftValue = left?.SignInId?.LocalPart;
            var rightValue = right?.SignInId?.LocalPart;
            if ((leftValue == null) && (rightValue == null)) {
                return 0;
            }
            if (leftValue == null) {
                return 1;
            }
            if (rightValue == null) {
                return -1;
            }
            return String.Compare(leftValue, rightValue, StringComparison.Ordinal);
        }

        /// <summary>
        /// A null user yields a null role, which is not equal to Teacher, so it counts as a
        /// non-teacher. Two non-teachers of different roles tie.
        /// </summary>
        private static int CompareRole(RemoteUser left, RemoteUser right) {
            var leftTeacher = left?.Role == Role.Teacher;
            var rightTeacher = right?.Role == Role.Teacher;
            if (leftTeacher && (!rightTeacher)) {
                return -1;
            }
            if ((!leftTeacher) && rightTeacher) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Any mode not listed, OrderByTimestampAscending included, gets the ascending comparer.
        /// </summary>
        public static IComparer<ISubmitDocumentViewModel> GetOrderComparer(SubmissionPreviewMode previewMode) {
            switch (previewMode) {
            case SubmissionPreviewMode.OrderByTimestampDescending:
                return ByTimestampDescending;
            case SubmissionPreviewMode.OrderBySignInId:
                return BySignInId;
            case SubmissionPreviewMode.SuppressName:
                return ByShuffleTimestampAscending;
            default:
                return ByTimestampAscending;
            }
        }
    }
}
