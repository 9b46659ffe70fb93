/*
 * Extends the thumbnail contract with a ViewSize. IUpdateTrackable is listed again, which changes
 * nothing because IDXThumbnailSource already inherits it.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using DravoNia.UI.Lite;
using DravoNiaDX;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
namespace DravoNia.UI.DX
{
    public interface IDXThumbnailSource2 : IDXThumbnailSource, IUpdateTrackable
    {
        Size ViewSize { get; }
    }
}
