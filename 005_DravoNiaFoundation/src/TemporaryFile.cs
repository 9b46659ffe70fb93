/*
 * Owns at most one StorageFile and deletes it permanently on asynchronous disposal. Detach hands
 * the file back and clears the field, so a file that has been detached is never deleted by this
 * object. DisposeAsync goes through Detach itself, so a second call finds null and returns at
 * once. Any exception thrown by the deletion is caught and discarded, so DisposeAsync completes
 * normally.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Windows.Storage;

#endregion

// ReSharper disable RedundantExtendsListEntry

namespace DravoNia.Foundation
{
    // ReSharper restore RedundantExtendsListEntry

    public sealed class TemporaryFile : IAsyncDisposable
    {
        private StorageFile _file;

        public TemporaryFile()
        {
        }

        public TemporaryFile(StorageFile file)
        {
            _file = file;
        }

        public StorageFile Ref
        {
            get { return _file; }
        }

        [SuppressMessage("ReSharper", "RedundantCatchClause", Justification="callstack leak prevention")]
        public async Task DisposeAsync()
        {
            var file = Detach();
            if (file == null)
            {
                return;
            }

            try
            {
                await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Throws InvalidOperationException while a file is already held; attaching null leaves the
        /// holder empty.
        /// </summary>
        public void Attach(StorageFile file)
        {
            if (_file != null)
            {
                throw new InvalidOperationException();
            }

            _file = file;
        }

        public StorageFile Detach()
        {
            var file = _file;
            _file = null;

            return file;
        }
    }
}
