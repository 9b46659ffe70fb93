/*
 * Wraps a web view capture for the submit and copy commands, whose handlers set IsSucceeded when
 * done.
 */
using QuataTix.Services.Sessions.Dispensers;

namespace QuataTix.ViewModels.Edit
{
    public sealed class WebViewCaptureCommandParameter
    {
        public WebViewCaptureCommandParameter(IWebViewCapture capture) { Capture = capture; }

        public bool IsSucceeded { get; set; }

        public IWebViewCapture Capture { get; }
    }
}
