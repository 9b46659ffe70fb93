/*
 * Tests the request helpers of QuataTix.Services.Remote: building API URIs from server
 * information, the retry wrappers on INetworkStatusMonitor, the status-code check that decides a
 * retry, and the mapping of download statuses. The retry tests count send attempts and the
 * EnsureOnline calls of a Fake monitor, and every row expects the two counts to be equal. The
 * builder is reached by reflection because it is not public to the tests.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Tests.App.ViewModels;
using Windows.Web.Http;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    public class RemoteRequestTests
    {
        [Fact]
        public void ApiUrisAreBuiltOnTheServerRootWithInvariantNumbers()
        {
            // the builder is internal to the app: it is called as RemoteClientService calls it
            var build = typeof(HttpAccessExtension).Assembly.GetType("QuataTix.Services.Remote.ServerApiUriBuilder").GetMethod("GetSignedInServerApiUri");
            // A non-default port, so the expected URI shows the builder keeps the port of the
            // server root.
            var server = new ServerInformation(new Uri("https://school.example:8443/"));
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma; the 1.5 argument must still come out as
                // "1.5", so the builder formats numbers invariantly.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Placeholders index the args array: {0} is the token, {1} the course id 12, {2}
                // is 3 and {3} the scale 1.5; the path's leading slash joins the root without a
                // doubled slash.
                var uri = (Uri)build.Invoke(null, new object[] { server, "/api/courses/{1}/screen_sharing/{2}?auth_token={0}&scale={3}", new object[] { "tok", 12L, 3, 1.5 } });
                Assert.Equal("https://school.example:8443/api/courses/12/screen_sharing/3?auth_token=tok&scale=1.5", uri.AbsoluteUri);
            }
            finally
            {
                // Restores the culture so later code on this thread is unaffected.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Chooses which of the two retry wrappers a row drives.
        /// </summary>
        public enum Retry { All, Exclude500 }

        [Theory]
        // a server or connection fault is tried again until the retries are used up, then thrown
        [InlineData(Retry.All, "HTTP_E_STATUS_SERVICE_UNAVAIL", 2)]
        [InlineData(Retry.All, "WININET_E_CONNECTION_RESET", 2)]
        [InlineData(Retry.All, "HTTP_E_STATUS_SERVER_ERROR", 2)]
        [InlineData(Retry.Exclude500, "HTTP_E_STATUS_BAD_GATEWAY", 2)]
        // a 500 is final where the caller excludes it, and any other fault is final at once
        [InlineData(Retry.Exclude500, "HTTP_E_STATUS_SERVER_ERROR", 1)]
        [InlineData(Retry.All, "E_FAIL", 1)]
        public async Task FailedRequestsAreRetriedOnlyForTransientFaults(Retry retry, string hresult, int calls)
        {
            // The HRESULT is read by name from the HResults constants, except E_FAIL, which is
            // given as its raw value.
            var hr = hresult == "E_FAIL" ? unchecked((int)0x80004005) : (int)typeof(HResults).GetField(hresult).GetValue(null);
            var checks = 0;
            // Counts EnsureOnline calls; returning null lets each check pass.
            var monitor = Fake.Of<INetworkStatusMonitor>(("EnsureOnline", _ => { checks++; return null; }));
            var attempts = 0;
            Func<Task<HttpResponseMessage>> send = () => { attempts++; throw new COMException("failed", hr); };

            // maxRetries: 1 allows one retry after the first attempt, so a retried fault shows 2
            // calls and a final one shows 1.
            var error = await Assert.ThrowsAsync<COMException>(() => retry == Retry.All
                ? monitor.RunWithAutoRetryAsync(send, CancellationToken.None, maxRetries: 1)
                : monitor.RunWithAutoRetryExclude500Async(send, CancellationToken.None, maxRetries: 1));

            // The last failure is rethrown with its own HRESULT, not wrapped.
            Assert.Equal(hr, error.HResult);
            Assert.Equal(calls, attempts);
            Assert.Equal(calls, checks);
        }

        [Fact]
        public async Task OfflineOrCancelledRequestsAreNotRetried()
        {
            // EnsureOnline throws here, and its exception reaches the caller unchanged after one
            // attempt, even though cannot-connect is a connection fault.
            var offline = Fake.Of<INetworkStatusMonitor>(("EnsureOnline", _ => throw new InvalidOperationException("offline")));
            var attempts = 0;
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => offline.RunWithAutoRetryAsync(
                () => { attempts++; throw new COMException("failed", HResults.WININET_E_CANNOT_CONNECT); }, CancellationToken.None));
            Assert.Equal("offline", error.Message);
            Assert.Equal(1, attempts);

            attempts = 0;
            // A cancellation from the send itself surfaces as OperationCanceledException after one
            // attempt, not as the monitor's offline error.
            await Assert.ThrowsAsync<OperationCanceledException>(() => offline.RunWithAutoRetryAsync(
                () => { attempts++; throw new OperationCanceledException(); }, CancellationToken.None));
            Assert.Equal(1, attempts);
        }

        [Theory]
        [InlineData(500u, new uint[0], true)]
        [InlineData(502u, new uint[0], true)]
        [InlineData(503u, new uint[0], true)]
        [InlineData(504u, new uint[0], true)]
        [InlineData(509u, new uint[0], true)]
        [InlineData(500u, new uint[] { 500 }, false)]
        [InlineData(501u, new uint[0], false)]
        [InlineData(404u, new uint[0], false)]
        [InlineData(200u, new uint[0], false)]
        public void OnlyServerSideStatusCodesAreRetried(uint status, uint[] excluded, bool retried)
        {
            // Of these rows only 500, 502, 503, 504 and 509 are retried; a code in the excluded
            // list is not, nor are 501, 404 and 200.
            Assert.Equal(retried, HttpAccessExtension.ShoulRetryStatusCode(status, excluded));
        }

        [Theory]
        [InlineData(HttpStatusCode.Ok, DownloadResponseCode.Ok)]
        [InlineData(HttpStatusCode.PartialContent, DownloadResponseCode.Ok)]
        [InlineData(HttpStatusCode.Accepted, DownloadResponseCode.Processing)]
        [InlineData(HttpStatusCode.NoContent, DownloadResponseCode.Unknown)]
        public void DownloadStatusTellsReadyFromStillProcessing(HttpStatusCode status, DownloadResponseCode code)
        {
            // Ok and PartialContent both mean the download is ready, Accepted means it is still
            // being prepared, and NoContent maps to Unknown.
            Assert.Equal(code, status.EnsureSuccessDownloadResponseCode());
            // an error status the caller expects passes without an exception
            HttpStatusCode.NotFound.EnsureSuccessStatusCode(HttpStatusCode.NotFound);
        }
    }
}
