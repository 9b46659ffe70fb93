/*
 * Carries one note upload as settable properties: optional note and course ids, a version, the
 * note name, the content file and the Guids of referenced assets.
 */
using System;
using System.Collections.Generic;
using QuataTix.Data;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    sealed class NoteUploadPackage
        : INoteUploadPackage
    {
        public long? NoteId { get; set; }
        public long? CourseId { get; set; }
        public long Version { get; set; }
        public string NoteName { get; set; }
        public IStorageFile Content { get; set; }
        public IEnumerable<System.Guid> AssetReference { get; set; }
    }
}
