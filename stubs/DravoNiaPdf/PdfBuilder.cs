// Stands in for the maker's PDF component (DravoNiaPdf, not served): builds a PDF of JPEG image
// pages, handing the work on to PDFsharp. Only the members the app calls.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Windows.Foundation;

namespace DravoNiaPdf
{
    /// <summary>Builds a PDF document page by page.</summary>
    public sealed class PdfBuilder : IDisposable
    {
        private readonly PdfDocument _document = new PdfDocument();

        public PdfBuilder(string producer)
        {
            _document.Info.Creator = producer;
        }

        /// <summary>Adds a page of <paramref name="size"/> points that the JPEG file at <paramref name="path"/> fills.</summary>
        public IAsyncAction AddJpegImagePageFromFileAsync(Size size, string path)
        {
            return AsyncInfo.Run(token => Task.Run(() =>
            {
                var page = _document.AddPage();
                page.Width = XUnit.FromPoint(size.Width);
                page.Height = XUnit.FromPoint(size.Height);
                using (var graphics = XGraphics.FromPdfPage(page))
                using (var image = XImage.FromFile(path))
                {
                    graphics.DrawImage(image, 0, 0, size.Width, size.Height);
                }
            }, token));
        }

        /// <summary>Writes the document to the file at <paramref name="path"/>.</summary>
        public IAsyncAction SaveToFileAsync(string path)
        {
            return AsyncInfo.Run(token => Task.Run(() => _document.Save(path), token));
        }

        public void Dispose()
        {
            _document.Dispose();
        }
    }
}
