/*
 * Data for one note upload: optional course and note ids, a version number, the note name,
 * referenced asset ids and the content file.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    public interface INoteUploadPackage
    {
        long? CourseId { get; }
        long? NoteId { get; }
        long Version { get; }
        string NoteName { get; }

        IEnumerable<Guid> AssetReference { get; }
        IStorageFile Content { get; }
    }
}
