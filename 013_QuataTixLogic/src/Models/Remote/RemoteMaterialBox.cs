/*
 * Read-only models for a material box listing. RemoteMaterialBoxContents holds the files and
 * folders of one level. RemoteMaterialBoxFile carries a file's id, name, extension, publisher,
 * timestamp and a Guid, and RemoteMaterialBoxFolder is just an id and a name. The contents object
 * keeps the caller's lists by reference, so it reflects later changes to them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteMaterialBoxContents
    {
        private readonly List<RemoteMaterialBoxFile> _files;
        private readonly List<RemoteMaterialBoxFolder> _folders;

        public RemoteMaterialBoxContents(List<RemoteMaterialBoxFile> files, List<RemoteMaterialBoxFolder> folders)
        {
            _files = files;
            _folders = folders;
        }

        public List<RemoteMaterialBoxFile> Files
        {
            get { return _files; }
        }

        public List<RemoteMaterialBoxFolder> Folders
        {
            get { return _folders; }
        }
    }

    public sealed class RemoteMaterialBoxFile
    {
        private readonly long _id;
        private readonly string _name;
        private readonly string _extension;
        private readonly long _publisher;
        private readonly DateTimeOffset _timestamp;
        /// <summary>
        /// Held as a plain Guid with no meaning given here; Guid.Empty is accepted like any other
        /// value.
        /// </summary>
        private readonly Guid _assetProxy;

        public RemoteMaterialBoxFile(long id, string name, string extension, long publisher, DateTimeOffset timestamp, Guid assetProxy)
        {
            _id = id;
            _name = name;
            _extension = extension;
            _publisher = publisher;
            _timestamp = timestamp;
            _assetProxy = assetProxy;
        }

        public long Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Lowercased with the invariant culture on each read, so "JPG" reads as "jpg"; the null
        /// check returns null instead of throwing.
        /// </summary>
        public string Extension
        {
            get
            {
                if (_extension == null)
                {
                    return null;
                }
                return _extension.ToLowerInvariant();
            }
        }

        public long Publisher
        {
            get { return _publisher; }
        }

        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
        }

        public Guid AssetProxy
        {
            get { return _assetProxy; }
        }
    }

    /// <summary>
    /// Also used for the class groups of a material box root in the signed-in course models.
    /// </summary>
    public sealed class RemoteMaterialBoxFolder
    {
        private readonly long _id;
        private readonly string _name;

        public RemoteMaterialBoxFolder(long id, string name)
        {
            _id = id;
            _name = name;
        }

        public long Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
