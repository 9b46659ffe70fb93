/*
 * Describes one document that has both a local Guid and a remote numeric id, along with its file
 * extension and frame count.
 */
using System;

namespace QuataTix.Logic.Models.Documents;

public sealed class Document
{
    private string _extension;

    public Document(Guid localId, long remoteId, string extension, int frameCount)
    {
        // An empty Guid or a remote id of 0 throws ArgumentException. Extension and FrameCount are
        // not checked.
        if (localId == Guid.Empty || remoteId == 0) throw new ArgumentException();

        this.LocalId = localId;

        this.RemoteId = remoteId;

        this._extension = extension;

        this.FrameCount = frameCount;
    }

    public long RemoteId { get; }

    public string Extension
    {
        // The extension is stored as given and lowercased on each read, so "PDF" reads back as
        // "pdf". A null extension stays null.
        get { return _extension?.ToLowerInvariant(); }
        set { _extension = value; }
    }

    public int FrameCount { get; set; }

    public Guid LocalId { get; }
}
