/*
 * Immutable pair of a note Guid and an in-own-course flag, both fixed at construction and exposed
 * read-only.
 */
using System;

namespace QuataTix.ViewModels.SelectNote
{
	public sealed class NoteEntry
	{
		private readonly Guid _noteId;
		private readonly bool _inOwnCourse;

		public NoteEntry(Guid noteId, bool inOwnCourse)
		{
			_noteId = noteId;
			_inOwnCourse = inOwnCourse;
		}

		public Guid NoteId
		{
			get { return _noteId; }
		}

		public bool InOwnCourse
		{
			get { return _inOwnCourse; }
		}
	}
}
