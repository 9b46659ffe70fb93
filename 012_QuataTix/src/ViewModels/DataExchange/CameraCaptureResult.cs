/*
 * Holds a camera capture outcome as either an exception or a storage file, fixed at construction
 * because both properties are get-only.
 */
using System;
using Windows.Storage;

namespace QuataTix.ViewModels.DataExchange {

    public sealed class CameraCaptureResult {

        public Exception Error { get; }

        public StorageFile File { get; }

        /// <summary>
        /// Private, so callers go through the factories, which each set one value and leave the
        /// other null.
        /// </summary>
        private CameraCaptureResult(Exception error, StorageFile file) {
            Error = error;
            File = file;
        }

        public static CameraCaptureResult CreateWithError(Exception error) {
            return new CameraCaptureResult(error, null);
        }

        public static CameraCaptureResult CreateWithFile(StorageFile file) {
            return new CameraCaptureResult(null, file);
        }
    }
}
