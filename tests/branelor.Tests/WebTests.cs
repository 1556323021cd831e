/*
 * Runs the web and network helpers against in-process LocalWebServer instances whose handlers
 * answer from the request target alone. The site() factory maps paths to canned WebReply values:
 * pages with and without a title, a small PNG, absolute and relative redirects, a redirect cycle,
 * a delayed body and a long multi-byte title. Each test starts its own server in a using block,
 * builds addresses through server.Url, and reads returned MemoryStream results with read. The
 * public-address test points WebRequest.DefaultWebProxy at an echoing server and restores it in
 * finally, because that setting is shared by the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using branelor.Utils.Async;
using Xunit;

namespace branelor.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Base64 text of the PNG served at /image.png, giving GetMimeType binary content to
        /// inspect.
        /// </summary>
        static readonly byte[] png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>
        /// Builds a fresh server whose handler ignores the method and remote address. Any target
        /// not listed gets a 404 HTML page naming that target, which the UrlExists and error-body
        /// checks rely on.
        /// </summary>
        static LocalWebServer site() => new LocalWebServer((method, target, remote) =>
        {
            switch (target)
            {
                case "/page":
                case "/docs/page": return WebReply.Html("<html><head><title>  Local Page </title></head><body>hi</body></html>");
                case "/untitled": return WebReply.Html("<html><head></head><body>no title</body></html>");
                case "/image.png": return new WebReply { ContentType = "image/png", Body = png };
                // The relative Location "page" resolves against /docs/ to /docs/page, which is why
                // that path shares the page reply above.
                case "/docs/": return new WebReply { Status = 302, Location = "page" };
                case "/hop": return new WebReply { Status = 301, Location = "/page" };
                // DelayMs holds the reply back for 500 ms, so the async check has time to set
                // Cancel before any body arrives.
                case "/slow": return new WebReply { Body = Encoding.UTF8.GetBytes("late"), DelayMs = 500 };
                case "/euros": return WebReply.Html(euros);
                // These two targets redirect to each other without end, so a downloader has to
                // stop following and give up.
                case "/loop": return new WebReply { Status = 302, Location = "/loop/again" };
                case "/loop/again": return new WebReply { Status = 302, Location = "/loop" };
                default: return WebReply.Html("<html><body>missing " + target + "</body></html>", 404);
            }
        });

        // Three-byte characters that cross the 1 KB and 2 KB read boundaries.
        static readonly string euros = "<title>" + new string('\u20AC', 1000) + "</title>";

        /// <summary>
        /// Reads a downloaded stream as text from its current position to the end.
        /// </summary>
        static string read(MemoryStream stream) => new StreamReader(stream).ReadToEnd();

        [Fact]
        public void CreateWebRequestSetsBrowserHeaders()
        {
            // Only the request's properties are read and no server is started for this address.
            var request = WebUtils.CreateWebRequest("http://127.0.0.1/a");
            Assert.Equal("Jane Doe's application", request.UserAgent);
            Assert.Equal("en-US,en;q=0.5", request.Headers["Accept-Language"]);
            Assert.StartsWith("text/html", request.Accept);
            // An explicit second argument replaces the default user agent.
            Assert.Equal("tester", WebUtils.CreateWebRequest("http://127.0.0.1/a", "tester").UserAgent);
        }

        [Fact]
        public void UrlExistsAnswersFromTheStatus()
        {
            using (var server = site())
            {
                Assert.True(WebUtils.UrlExists(server.Url("/page")));
                // The default case answers 404, which UrlExists reports as false.
                Assert.False(WebUtils.UrlExists(server.Url("/nothing")));
                // The server speaks plain HTTP, so the HTTPS form of the same address is expected
                // to report false.
                Assert.False(WebUtils.UrlExistsAsHttps(server.Url("/page"), 3000));
            }
        }

        [Fact]
        public void DownloadHtmlFollowsRedirectsAndKeepsErrorBodies()
        {
            using (var server = site())
            {
                // /hop is a 301 to an absolute path on the same server.
                Assert.Contains("Local Page", read(WebUtils.DownloadHtml(server.Url("/hop"))));
                Assert.Contains("Local Page", read(WebUtils.DownloadHtml(server.Url("/docs/"))));
                // A 404 still yields a stream holding the error page rather than null.
                Assert.Contains("missing /gone", read(WebUtils.DownloadHtml(server.Url("/gone"))));
                // Text that is not a URL gives null instead of throwing.
                Assert.Null(WebUtils.DownloadHtml("not a url"));
                // The redirect cycle also ends in null.
                Assert.Null(WebUtils.DownloadHtml(server.Url("/loop")));

                // A relative Location is resolved against the URL that sent it, here on another host.
                using (var away = new LocalWebServer((method, target, remote) => new WebReply { Status = 302, Location = server.Url("/hop") }))
                    Assert.Contains("Local Page", read(WebUtils.DownloadHtml(away.Url("/elsewhere"))));
            }
        }

        [Fact]
        public void GetPageTitleTrimsTheTitle()
        {
            using (var server = site())
            {
                Assert.Equal("Local Page", WebUtils.GetPageTitle(server.Url("/page")));
                // A page with no title element gives an empty string, not null.
                Assert.Equal("", WebUtils.GetPageTitle(server.Url("/untitled")));
                // All 1000 euro signs come back intact, so characters split across read boundaries
                // are decoded correctly.
                Assert.Equal(new string('\u20AC', 1000), WebUtils.GetPageTitle(server.Url("/euros")));
            }
        }

        [Fact]
        public void GetMimeTypeSniffsTheDownloadedContent()
        {
            using (var server = site())
            {
                MemoryStream stream;
                // The out stream holds the downloaded body; each call hands back a new stream that
                // the caller disposes.
                Assert.Equal("text/html", WebUtils.GetMimeType(server.Url("/page"), out stream));
                Assert.StartsWith("<html>", read(stream));
                stream.Dispose();
                Assert.Equal("image/png", WebUtils.GetMimeType(server.Url("/image.png"), out stream));
                stream.Dispose();
            }
        }

        [Fact]
        public void AsyncHtmlDownloaderCollectsTheBody()
        {
            using (var server = site())
            {
                // BeginDownload returns its state object at once; AllDone is signalled when the
                // download ends, waited on here for up to 10 seconds.
                var state = new AsyncHtmlDownloader().BeginDownload(server.Url("/page"));
                Assert.True(state.AllDone.WaitOne(10000));
                Assert.Contains("<title>  Local Page </title>", state.RequestData.ToString());

                state = new AsyncHtmlDownloader().BeginDownload(server.Url("/slow"));
                // Cancel is set during the 500 ms delay, so no body is collected, yet AllDone must
                // still be signalled.
                state.Cancel = true;
                Assert.True(state.AllDone.WaitOne(10000));
                Assert.Equal("", state.RequestData.ToString());

                // Characters split across reads; an error status.
                state = new AsyncHtmlDownloader().BeginDownload(server.Url("/euros"));
                Assert.True(state.AllDone.WaitOne(10000));
                Assert.Equal(euros, state.RequestData.ToString());
                // A 404 download must still signal AllDone instead of leaving waiters blocked.
                Assert.True(new AsyncHtmlDownloader().BeginDownload(server.Url("/gone")).AllDone.WaitOne(10000));
            }
        }

        [Fact]
        public void IsLocallyListeningOnPortSeesTheServer()
        {
            using (var server = site())
            {
                Assert.True(NetworkUtils.IsLocallyListeningOnPort(server.Port));
                var secondAddress = new System.Net.Sockets.TcpListener(IPAddress.Parse("127.0.0.2"), server.Port);
                secondAddress.Start();
                Assert.True(NetworkUtils.IsLocallyListeningOnPort(server.Port));
                secondAddress.Stop();
            }
            // Port 0 lets the system choose a free port; stopping the listener releases it, so
            // nothing should be listening there for the final check.
            var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.False(NetworkUtils.IsLocallyListeningOnPort(port));
        }

        [Fact]
        public void GetLocalIPv4ReportsAChangeOnlyTheFirstTime()
        {
            bool changed;
            // The first call is expected to report a change; the second returns the same address
            // and reports none.
            var address = NetworkUtils.GetLocalIPv4(out changed);
            Assert.True(IPAddress.TryParse(address, out _));
            Assert.True(changed);
            Assert.Equal(address, NetworkUtils.GetLocalIPv4(out changed));
            Assert.False(changed);
        }

        [Fact]
        public void ConnectedToLANKeepsItsNoLANFlagInStep()
        {
            var connected = NetworkUtils.ConnectedToLAN;
            // Reading ConnectedToLAN must leave AlreadyDiscoveredNoLANConnection set to its
            // opposite.
            Assert.Equal(!connected, NetworkUtils.AlreadyDiscoveredNoLANConnection);
        }

        [Fact]
        public void GetPublicIpAddressAsksTheServicesThroughTheProxyAndCaches()
        {
            // The stand-in answers, as the public services do, with the caller's own address.
            using (var proxy = new LocalWebServer((method, target, remote) => WebReply.Html(remote + "\n")))
            {
                // The saved proxy is put back in finally so other code in the process is not left
                // routed through this server.
                var savedProxy = WebRequest.DefaultWebProxy;
                WebRequest.DefaultWebProxy = new WebProxy(proxy.Url());
                try
                {
                    bool changed;
                    Assert.Equal("127.0.0.1", NetworkUtils.GetPublicIpAddress(out changed, 5000, true));
                    Assert.True(changed);
                    // Without that flag the earlier answer is reused: changed is false and the
                    // proxy has still seen only one request.
                    Assert.Equal("127.0.0.1", NetworkUtils.GetPublicIpAddress(out changed));
                    Assert.False(changed);
                    Assert.Equal(1, proxy.RequestCount);

                    // Asking again with true sends a second request, and changed is true even
                    // though the address is unchanged.
                    NetworkUtils.GetPublicIpAddress(out changed, 5000, true);
                    Assert.True(changed);
                    Assert.Equal(2, proxy.RequestCount);
                }
                finally
                {
                    WebRequest.DefaultWebProxy = savedProxy;
                }
            }
        }
    }
}
