/*
 * Tests two utilities. The first is the single-instance lock keyed by an id, which allows one
 * holder at a time and refuses further starts. The second is SimpleWebService, fetching raw text
 * and parsed XML from a local HttpListener, with a 404 surfacing as an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Torvavel.Utils;
using Torvavel.Web;
using Xunit;

namespace Torvavel.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void SingleInstanceApplicationExAllowsOneHolderPerId()
        {
            // A fresh Guid per run keeps the id from colliding with other runs or processes.
            var id = "Torvavel.Tests." + Guid.NewGuid();
            var ran = false;
            var output = new StringWriter();
            // The current writer is saved so it can be restored after console output is captured.
            var console = Console.Out;
            // Mono frees a named mutex disposed while still owned only when its thread ends.
            var holder = new Thread(() =>
            {
                // While this thread holds the id, a second Start throws and StartConsole prints a
                // message and skips the action.
                using (SingleInstanceApplicationEx.Start(id))
                {
                    Assert.Throws<ApplicationAlreadyRunningException>(() => SingleInstanceApplicationEx.Start(id));
                    Console.SetOut(output);
                    try { SingleInstanceApplicationEx.StartConsole(id, () => ran = true); }
                    finally { Console.SetOut(console); }
                }
            });
            holder.Start();
            holder.Join();
            Assert.False(ran);
            // The captured message is trimmed to drop the trailing line break.
            Assert.Equal(id + " is already running.", output.ToString().Trim());

            // After the holder thread has ended, the id is free again and the action runs.
            SingleInstanceApplicationEx.StartConsole(id, () => ran = true);
            Assert.True(ran);
        }

        [Fact]
        public void SimpleWebServiceGetsTextAndXml()
        {
            // Binding to port 0 lets the OS choose a free port, and the listener is stopped so
            // HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var prefix = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();

            using (var server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // The background loop serves exactly three requests, one per call below. Each
                // reply is a body with leading whitespace and a non-ASCII character.
                Task.Run(() =>
                {
                    for (var i = 0; i < 3; i++)
                    {
                        var context = server.GetContext();
                        var body = Encoding.UTF8.GetBytes("\r\n  <?xml version=\"1.0\"?><root>ü</root>");
                        // Only /missing gets a 404, and the body is still written.
                        if (context.Request.Url.AbsolutePath == "/missing") context.Response.StatusCode = 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                var service = new SimpleWebService();
                // Get returns the body untouched, including the leading line break and spaces.
                Assert.StartsWith("\r\n  <?xml", service.Get(prefix + "text"));
                // GetXml tolerates whitespace before the declaration and decodes the UTF-8 ü.
                Assert.Equal("ü", service.GetXml(prefix + "xml").Root.Value);
                // The 404 status surfaces as a WebException.
                Assert.Throws<WebException>(() => service.Get(prefix + "missing"));
            }
        }
    }
}
