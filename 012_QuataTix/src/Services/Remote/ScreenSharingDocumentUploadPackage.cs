/*
 * Mutable data holder for uploading a screen-sharing document: course id, asset Guids, frame
 * count, content file, thumbnail files and annotation package, all settable and unchecked.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public sealed class ScreenSharingDocumentUploadPackage : IScreenSharingDocumentUploadPackage
	{
		public long CourseId { get; set; }
		public IEnumerable<Guid> AssetReference { get; set; }
		public int FrameCount { get; set; }
		
		public IStorageFile Content { get; set; }

		public IEnumerable<IStorageFile> Thumbnails { get; set; }
		
		public IAnnotationLayerUploadPackage Annotations { get; set; }
	}
}
