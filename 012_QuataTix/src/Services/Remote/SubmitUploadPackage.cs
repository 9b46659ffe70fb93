/*
 * Mutable data holder for a submit upload: course id, asset Guids, frame count, content file,
 * thumbnails and annotation package, with no recipient field.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
	public sealed class SubmitUploadPackage : ISubmitUploadPackage
	{
		public long CourseId { get; set; }
		public IEnumerable<Guid> AssetReference { get; set; }
		public int FrameCount { get; set; }

		public IStorageFile Content { get; set; }

		public IEnumerable<IStorageFile> Thumbnails { get; set; }

		public IAnnotationLayerUploadPackage Annotations { get; set; }
	}
}
