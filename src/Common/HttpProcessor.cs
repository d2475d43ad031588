using System;
using System.IO;
using System.Net;
using MyBus.Models;

namespace MyBus.Common
{
    /// <summary>
    /// One request to the bus server: an HTTP POST whose body is the command as an int followed by
    /// the content's bytes. RequestCompleted is raised on the reply thread with the reply body, with
    /// null when the body is empty, or with null and isfailed set when the request failed.
    /// </summary>
    public class HttpProcessor
    {
        private string serviceUrl;
        private int cmd;
        private ISendContent content;

        public event GetRequestCompletedEvent RequestCompleted;

        public HttpProcessor(string serviceUrl, int cmd, ISendContent content)
        {
            this.serviceUrl = serviceUrl;
            this.cmd = cmd;
            this.content = content;
        }

        public void run()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceUrl);
                request.Method = "POST";
                request.BeginGetRequestStream(RequestStreamReady, request);
            }
            catch (Exception)
            {
                Complete(null, true);
            }
        }

        private void RequestStreamReady(IAsyncResult result)
        {
            HttpWebRequest request = (HttpWebRequest)result.AsyncState;
            try
            {
                BinaryStream bs = new BinaryStream();
                bs.writeInt(cmd);
                bs.writeBytes(content.serialize());
                byte[] body = bs.toBytes();
                using (Stream stream = request.EndGetRequestStream(result))
                {
                    stream.Write(body, 0, body.Length);
                }
                request.BeginGetResponse(ResponseReady, request);
            }
            catch (Exception)
            {
                Complete(null, true);
            }
        }

        private void ResponseReady(IAsyncResult result)
        {
            HttpWebRequest request = (HttpWebRequest)result.AsyncState;
            byte[] reply;
            try
            {
                using (WebResponse response = request.EndGetResponse(result))
                using (Stream stream = response.GetResponseStream())
                {
                    MemoryStream body = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        body.Write(buffer, 0, n);
                    reply = body.Length > 0 ? body.ToArray() : null;
                }
            }
            catch (Exception)
            {
                Complete(null, true);
                return;
            }
            Complete(reply, false);
        }

        private void Complete(byte[] bytes, bool isfailed)
        {
            // Callers subscribe right after run(); a reply that comes back before that waits.
            for (int i = 0; RequestCompleted == null && i < 100; i++)
                System.Threading.Thread.Sleep(10);
            GetRequestCompletedEvent handler = RequestCompleted;
            if (handler != null)
                handler(bytes, isfailed);
        }
    }
}
