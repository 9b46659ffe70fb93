/*
 * Mutable data holder for a send-back upload: course id, recipient string, asset Guids, frame
 * count, content, thumbnails and annotations, plus a document id, none validated.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public sealed class SendBackUploadPackage : ISendBackUploadPackage
	{
		public long		CourseId { get; set; }
		public string	SendTo { get; set; }
		public IEnumerable<Guid> AssetReference { get; set; }
		public int FrameCount { get; set; }
		
		public IStorageFile Content { get; set; }
		
		public IEnumerable<IStorageFile> Thumbnails { get; set; }

		public IAnnotationLayerUploadPackage Annotations { get; set; }

		public long DocumentId { get; set; }
	}
}
