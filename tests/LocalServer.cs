using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A small HTTP server on this machine standing in for a fixed host of the game, reached through
/// the WWW host-map setting (UNITY_WWW_HOSTS).
/// </summary>
public sealed class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, byte[]> answers = new Dictionary<string, byte[]>();
    public readonly List<string> requests = new List<string>();

    public LocalServer(string host)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", host + "=127.0.0.1:" + port);
        new Thread(Listen) { IsBackground = true }.Start();
    }

    /// <summary>Answers requests whose URL contains the text with the body.</summary>
    public void Serve(string urlPart, string body)
    {
        Serve(urlPart, Encoding.UTF8.GetBytes(body));
    }

    public void Serve(string urlPart, byte[] body)
    {
        lock (answers)
        {
            answers[urlPart] = body;
        }
    }

    /// <summary>The start of a PNG file of that size: enough for a texture to read it.</summary>
    public static byte[] Png(int width, int height)
    {
        byte[] size = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)).Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height))).ToArray();
        return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.Concat(size).Concat(new byte[] { 8, 2, 0, 0, 0, 0, 0, 0, 0 }).ToArray();
    }

    void Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string url = context.Request.RawUrl;
            byte[] body;
            lock (answers)
            {
                requests.Add(url);
                body = answers.Where(a => url.Contains(a.Key)).Select(a => a.Value).FirstOrDefault();
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            body = body ?? new byte[0];
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
        listener.Stop();
    }
}
