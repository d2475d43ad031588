/*
 * Tests HttpProcessor against a local HttpListener that answers a single request. The tests check
 * the posted body, the bytes handed to RequestCompleted, and the failed flag for a normal reply,
 * an empty reply, an HTTP error and a refused connection. Exchange starts a server thread and then
 * calls Run. Run builds a processor for command 1020 with parameter id 3, starts it, and blocks
 * until RequestCompleted fires or 10 seconds pass.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MyBus.Common;
using MyBus.Models;
using Xunit;

namespace MyBus.Tests
{
    public class HttpProcessorTests
    {
        private static int FreePort()
        {
            // Binding to port 0 lets the OS pick an unused port. The listener is stopped straight
            // away, so only the number is kept and nothing listens on it afterwards.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Runs one request against a listener answering with the given status and body; returns
        // what RequestCompleted gave and the body the server received.
        private static (byte[] bytes, bool failed, byte[] received) Exchange(int status, byte[] reply)
        {
            int port = FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            byte[] received = null;
            // GetContext blocks until the one request arrives. The thread reads the full request
            // body before replying, then closes the response, so the client sees the end of the
            // reply.
            Thread server = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                MemoryStream body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                received = body.ToArray();
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            server.Start();
            var result = Run("http://127.0.0.1:" + port + "/servlet");
            // Join makes sure the server thread has stored received before it is returned. The
            // listener is stopped only after that.
            server.Join();
            listener.Stop();
            return (result.bytes, result.failed, received);
        }

        private static (byte[] bytes, bool failed) Run(string url)
        {
            CommonParam param = new CommonParam();
            param.setId(3);
            HttpProcessor processor = new HttpProcessor(url, 1020, param);
            ManualResetEventSlim done = new ManualResetEventSlim();
            byte[] bytes = null;
            bool failed = false;
            processor.run();
            processor.RequestCompleted += delegate(byte[] b, bool f)
            {
                bytes = b;
                failed = f;
                done.Set();
            };
            // A timeout makes the test fail rather than hang when RequestCompleted is never
            // raised.
            Assert.True(done.Wait(10000));
            return (bytes, failed);
        }

        [Fact]
        public void PostsCommandAndPayloadAndGivesTheReply()
        {
            var r = Exchange(200, new byte[] { 5, 6, 7 });
            // Posted body, traced: 1020 is 0x3FC, so it goes out as the big-endian int 0, 0, 3,
            // 0xFC. The id 3 set on CommonParam follows as 0, 0, 0, 3.
            Assert.Equal(new byte[] { 0, 0, 3, 0xFC, 0, 0, 0, 3 }, r.received);
            Assert.Equal(new byte[] { 5, 6, 7 }, r.bytes);
            Assert.False(r.failed);
        }

        [Fact]
        public void EmptyReplyGivesNullNotFailed()
        {
            var r = Exchange(200, new byte[0]);
            // A 200 status with a zero-length body reports null bytes, yet the failed flag stays
            // false.
            Assert.Null(r.bytes);
            Assert.False(r.failed);
        }

        [Fact]
        public void HttpErrorOrNoConnectionFails()
        {
            var r = Exchange(500, new byte[] { 1 });
            Assert.Null(r.bytes);
            Assert.True(r.failed);
            // The port comes from FreePort and nothing listens on it, so the connection is
            // refused. The test expects null bytes with the failed flag set.
            var refused = Run("http://127.0.0.1:" + FreePort() + "/servlet");
            Assert.Null(refused.bytes);
            Assert.True(refused.failed);
        }
    }
}
