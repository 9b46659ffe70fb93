/*
 * Reports the note IDs involved in version conflicts. The list reference passed in is stored and
 * returned as is, so a later change to that list changes what every reader of this payload sees.
 */
using System;
using Prism.Events;
using System.Collections.Generic;
using QuataTix.Models.Publishes;

namespace QuataTix.Events.BackgroundTasks
{
    public sealed class NoteVersionConflictTaskEventData : IBackgroundTaskEventData
    {
        private readonly List<Guid> _noteIds;

        public BackgroundTaskType TaskType => BackgroundTaskType.NoteVersionConflict;

        public List<Guid> NoteIds => _noteIds;

        public NoteVersionConflictTaskEventData(List<Guid> noteIds)
        {
            _noteIds = noteIds;
        }
    }
}
