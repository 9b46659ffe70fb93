/*
 * Holds a document id fixed at construction together with settable lists of local thumbnail files
 * for the document and its annotations.
 */
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public class ReplyDocumentPackage
	{
		public long			DocumentId { get; }

		public List<IStorageFile> DocumentThumbnails { get; set; }
		public List<IStorageFile> AnnotationThumbnails { get; set; }

		public ReplyDocumentPackage(long documentId)
		{
			DocumentId = documentId;
		}
	}
}
