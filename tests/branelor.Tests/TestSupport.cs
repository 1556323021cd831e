using System;
using System.IO;
using Xunit;

// Log, LogOptions, the current directory and the audio stand-in's state are shared by the whole
// process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace branelor.Tests
{
    /// <summary>
    /// A new folder under /tmp, deleted on Dispose. Unc is its Windows form (\\tmp\name), which
    /// PathUtils accepts and MONO_IOMAP=all maps back onto the same folder.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = "/tmp/branelor-tests-" + Guid.NewGuid().ToString("N");

        public TempFolder() { Directory.CreateDirectory(Path); }

        public string Unc => "\\" + Path.Replace('/', '\\');

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public string UncFile(string name) => Unc + "\\" + name;

        public void Dispose() { Directory.Delete(Path, true); }
    }

    public static class Wait
    {
        /// <summary>Polls until the condition holds or the time runs out; returns the condition.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition() && DateTime.Now < end) System.Threading.Thread.Sleep(25);
            return condition();
        }
    }
}

namespace branelor.Tests
{
    public class WebReply
    {
        public int Status = 200;
        public string ContentType = "text/html";
        public string Location;
        public byte[] Body = new byte[0];
        public int DelayMs;

        public static WebReply Html(string html, int status = 200) =>
            new WebReply { Status = status, Body = System.Text.Encoding.UTF8.GetBytes(html) };
    }

    /// <summary>
    /// A small HTTP/1.1 server on 127.0.0.1 for the web tests: each request gets the reply that
    /// the handler makes from its method, its target (a path, or a whole URL when the server is
    /// used as a proxy) and the caller's address. Anything that is not HTTP is hung up on. Every
    /// connection is closed after one reply; Mono reads Proxy-Connection rather than Connection
    /// when it talks to a proxy, so both say so.
    /// </summary>
    public sealed class LocalWebServer : IDisposable
    {
        readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        readonly Func<string, string, string, WebReply> handler;
        public int RequestCount;

        public LocalWebServer(Func<string, string, string, WebReply> handler)
        {
            this.handler = handler;
            listener.Start();
            new System.Threading.Thread(acceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

        public string Url(string path = "/") => "http://127.0.0.1:" + Port + path;

        void acceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    System.Threading.ThreadPool.QueueUserWorkItem(_ => serve(client));
                }
            }
            catch (System.Net.Sockets.SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void serve(System.Net.Sockets.TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = new System.Text.StringBuilder();
                    int b;
                    while (!head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) != -1)
                    {
                        if (head.Length == 0 && !char.IsLetter((char)b)) return;
                        head.Append((char)b);
                    }
                    var requestLine = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
                    if (requestLine.Length < 3) return;
                    System.Threading.Interlocked.Increment(ref RequestCount);
                    var remote = ((System.Net.IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                    var reply = handler(requestLine[0], requestLine[1], remote);
                    System.Threading.Thread.Sleep(reply.DelayMs);
                    var header = "HTTP/1.1 " + reply.Status + " Status\r\nContent-Type: " + reply.ContentType +
                                 "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n" +
                                 (reply.Location != null ? "Location: " + reply.Location + "\r\n" : "") + "\r\n";
                    var headerBytes = System.Text.Encoding.ASCII.GetBytes(header);
                    stream.Write(headerBytes, 0, headerBytes.Length);
                    if (requestLine[0] != "HEAD") stream.Write(reply.Body, 0, reply.Body.Length);
                }
                catch (System.IO.IOException) { }
            }
        }

        public void Dispose() { listener.Stop(); }
    }
}
