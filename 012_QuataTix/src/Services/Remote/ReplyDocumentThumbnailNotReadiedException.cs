/*
 * Exception carrying two lists of integers, one for document thumbnails and one for annotation
 * thumbnails, both fixed at construction; it passes no message to the base Exception.
 */
using System;
using System.Collections.Generic;

namespace QuataTix.Services.Remote
{
	public sealed class ReplyDocumentThumbnailNotReadiedException : Exception
	{
		public List<int> DocumentThumbnails { get; }
		public List<int> AnnotationThumbnails { get; }

		public ReplyDocumentThumbnailNotReadiedException(List<int> documentThumbnails, List<int> annotationThumbnails)
		{
			DocumentThumbnails = documentThumbnails;
			AnnotationThumbnails = annotationThumbnails;
		}
	}
}
