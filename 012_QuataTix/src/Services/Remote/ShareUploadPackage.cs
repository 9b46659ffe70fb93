/*
 * Mutable data holder for a share upload: course id, a recipient string, asset Guids, frame count,
 * content file, thumbnails and annotation package, none of them validated.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public sealed class ShareUploadPackage : IShareUploadPackage
	{
		public long		CourseId { get; set; }
		public string	SendTo { get; set; }
		public IEnumerable<Guid> AssetReference { get; set; }
		public int FrameCount { get; set; }
		
		public IStorageFile Content { get; set; }
		
		public IEnumerable<IStorageFile> Thumbnails { get; set; }

		public IAnnotationLayerUploadPackage Annotations { get; set; }
	}
}
