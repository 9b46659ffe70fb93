/*
 * Orders remote users: teachers before non-teachers, then by ordinal SortKey, with users that have
 * a key ahead of those without, and finally by the ordinal local part of the sign-in id.
 */
using System;
using System.Collections.Generic;
using QuataTix.Models.Remote;

namespace QuataTix.ViewModels
{
	public class RemoteUserComparer : IComparer<RemoteUser>
	{
		public int Compare(RemoteUser x, RemoteUser y)
		{
			if (x.Role == Role.Teacher && y.Role != Role.Teacher)
			{
				return -1;
			}
			if (x.Role != Role.Teacher && y.Role == Role.Teacher)
			{
				return 1;
			}

			if (!String.IsNullOrEmpty(x.SortKey) && !String.IsNullOrEmpty(y.SortKey))
			{
				// Ordinal comparison uses character codes, so "B" sorts before "a".
				return String.Compare(x.SortKey, y.SortKey, StringComparison.Ordinal);
			}

			if (!String.IsNullOrEmpty(x.SortKey))
			{
				return -1;
			}

			if (!String.IsNullOrEmpty(y.SortKey))
			{
				return 1;
			}
			return  String.Compare(x.SignInId.LocalPart, y.SignInId.LocalPart, StringComparison.Ordinal);
		}
	}
}
