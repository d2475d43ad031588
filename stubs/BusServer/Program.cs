// Stand-in for the Xiamen bus server (XMMyGoWeb servlet) and the login service (MyPhone/LoginClientInterFace).
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MyBus.Common;

namespace BusServer
{
    /// <summary>
    /// One web service on 127.0.0.1. The app keeps its real addresses and reaches this through
    /// http_proxy, so requests come in proxy form (absolute URI); they are answered by their path.
    /// Port: --port N, else 8099. Data: data.json beside the program.
    /// </summary>
    public static class Program
    {
        public const string ServletPath = "/XMMyGoWeb/servlet/MyGoServer.HttpPool.HttpHandlerServlet";
        public const string LoginPath = "/MyPhone/LoginClientInterFace";

        public static void Main(string[] args)
        {
            int port = 8099;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);

            BusData data = BusData.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
            Commands commands = new Commands(data, () => DateTimeOffset.UtcNow);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();

            app.Run(context => Handle(context, data, commands));
            Console.WriteLine("BusServer listening on http://127.0.0.1:{0}", port);
            app.Run();
        }

        private static async Task Handle(HttpContext context, BusData data, Commands commands)
        {
            HttpRequest request = context.Request;
            // Kestrel takes the path from an absolute-form target; the host part is ignored.
            string path = request.Path.Value ?? "";
            if (path.Equals(ServletPath, StringComparison.OrdinalIgnoreCase) && HttpMethods.IsPost(request.Method))
            {
                MemoryStream body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                byte[] bytes = body.ToArray();
                if (bytes.Length < 4)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                int cmd = new BinaryStream(bytes).readInt();
                byte[] reply = commands.Answer(cmd, bytes[4..]);
                await Send(context, reply);
            }
            else if (path.Equals(LoginPath, StringComparison.OrdinalIgnoreCase))
            {
                string username = request.Query["username"].ToString();
                string password = request.Query["password"].ToString();
                User user = data.FindUser(username, password);
                BinaryStream output = new BinaryStream();
                output.writeUTF(user != null ? user.Phone : username);
                output.writeUTF(user != null ? user.Name : "");
                output.writeUTF(user != null ? "5" : "0");
                await Send(context, output.toBytes());
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static async Task Send(HttpContext context, byte[] reply)
        {
            context.Response.ContentType = "application/octet-stream";
            reply = reply ?? new byte[0];
            context.Response.ContentLength = reply.Length;
            await context.Response.Body.WriteAsync(reply, 0, reply.Length);
        }
    }
}
