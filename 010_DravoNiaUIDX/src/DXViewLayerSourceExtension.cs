/*
 * Wraps the optional narration and annotation fetches of an IDXViewLayerSource so callers get null
 * instead of calling getters the source does not support. Narration is also dropped unless its
 * file type is a known audio extension.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace DravoNia.UI.DX
{
	public static class DXViewLayerSourceExtension
	{
		public static async Task<NarrationFile> TryGetNarrationFileAsync(this IDXViewLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			NarrationFile narrationFile = null;
			if (source.HasNarrationFile)
			{
				narrationFile = await source.GetNarrationFileAsync(cancellationToken, progress);

				string[] supportedAudioFileExtensions = FileExtensions.AudioFileExtensions.ToArray();

				// FileType is lowercased before the lookup, so an upper-case extension such as
				// ".MP3" still matches a lowercase list entry. A null narration also yields null.
				if (narrationFile != null && supportedAudioFileExtensions.Contains(narrationFile.StorageFile.FileType.ToLowerInvariant()))
				{
					return narrationFile;
				}
				else
				{
					return null;
				}
			}

			return null;
		}

		public static async Task<IScopedInkObjectDataProvider> TryGetAnnotationDrawnDataAsync(this IDXViewLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			if (source.IsAnnotationSupported)
			{
				return await source.GetAnnotationDrawnDataAsync(cancellationToken, progress);
			}

			return null;
		}
	}
}
