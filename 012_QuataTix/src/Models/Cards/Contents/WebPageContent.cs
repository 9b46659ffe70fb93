/*
 * Describes web page content as a URI, a size and an optional snapshot file, all fixed at
 * construction. Clone passes the same three values to a new instance, so the clone shares the
 * AssetFile object. Assets yields the snapshot only when present.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Contents
{
    public sealed class WebPageContent : IContent, IAssetHolder
    {
        private readonly AssetFile _snapshotFile;
        private readonly Size _size;
        private readonly Uri _uri;

        public WebPageContent(Uri uri, Size size, AssetFile snapshotFile)
        {
            _uri = uri;
            _size = size;
            _snapshotFile = snapshotFile;
        }

        public Uri Uri
        {
            get { return _uri; }
        }

        public Size Size
        {
            get { return _size; }
        }

        public IContent Clone()
        {
            return new WebPageContent(_uri, _size, _snapshotFile);
        }

        public AssetFile SnapshotFile
        {
            get { return _snapshotFile; }
        }

        public IEnumerable<AssetFile> Assets
        {
            get
            {
                // A null snapshot gives an empty sequence, not one null element.
                if (SnapshotFile != null)
                {
                    yield return SnapshotFile;
                }
            }
        }
    }
}
