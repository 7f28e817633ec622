// Stand-in for the backend's IsUp route: on the prefix given as its argument (such as
// http://127.0.0.1:5080/) it answers GET /api/Elife/IsUp with 200 and "true", any other path with
// 404, until it is stopped.
using System;
using System.Net;
using System.Text;

namespace Backend
{
    static class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Backend stand-in on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                bool isUp = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/api/Elife/IsUp";
                byte[] body = Encoding.UTF8.GetBytes(isUp ? "true" : "");
                context.Response.StatusCode = isUp ? 200 : 404;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
