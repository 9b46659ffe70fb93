/*
 * Pairs a storage file with a start time in seconds; the constructor sets both once and they
 * cannot change afterward. Neither value is checked, so a null file or a negative start is stored
 * as given.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Media = Windows.UI.Xaml.Media;
using Composition = Windows.UI.Composition;
using M = System.Runtime.InteropServices;
using D3D = Windows.Graphics.DirectX.Direct3D11;
using DravoNia.UI;
using DravoNia.Logging;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    public sealed class NarrationFile
    {
        public NarrationFile(IStorageFile storageFile, double startSeconds)
        {
            this.StorageFile = storageFile;
            this.StartSeconds = startSeconds;
        }

        public IStorageFile StorageFile { get; }
        public double StartSeconds { get; }
    }
}
