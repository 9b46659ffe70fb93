/*
 * Carries a web view capture into a command, with an IsSucceeded flag that any holder can set and
 * read back afterwards.
 */
using QuataTix.Logic.Services.Sessions.Dispensers;

namespace QuataTix.Logic.ViewModels.Edit
{
    public sealed class WebViewCaptureCommandParameter
    {
        public WebViewCaptureCommandParameter(IWebViewCapture capture)
        {
            this.Capture = capture;
        }

        public bool IsSucceeded { get; set; }

        public IWebViewCapture Capture { get; private set; }
    }
}
