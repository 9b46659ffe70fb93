/*
 * Orders UserTag values by SortKey and then by Id. Tags with a non-empty key come before tags
 * whose key is empty.
 */
using System;
using System.Collections.Generic;
using QuataTix.Models.Cards.Metadata;

namespace QuataTix.ViewModels
{
    public class UserTagComparer : IComparer<UserTag>
    {
        public int Compare(UserTag x, UserTag y)
        {
            // For example, x with SortKey "b" and y with an empty key gives -1, so x sorts first.
            if (!String.IsNullOrEmpty(x.SortKey) && String.IsNullOrEmpty(y.SortKey))
            {
                return -1;
            }
            if (String.IsNullOrEmpty(x.SortKey) && !String.IsNullOrEmpty(y.SortKey))
            {
                return 1;
            }
            int result = String.Compare(x.SortKey, y.SortKey, StringComparison.Ordinal);
            if (result != 0)
            {
                return result;
            }
            // Equal keys fall back to Id so the order is fixed.
            return x.Id.CompareTo(y.Id);
        }
    }
}
