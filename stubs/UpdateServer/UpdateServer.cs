// Stand-in for the game's update server, which UpgradeAlpha asks for the version and downloads the
// resource pack from. It serves a folder on 127.0.0.1 under /moc/: the version request
// (/moc/version/?version=...) answers with the folder's version.txt, and any other path with the
// file of that path, HEAD with its length and GET with its bytes, honouring a Range.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class UpdateServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    readonly string m_folder;

    /// <summary>Set by a test: a Range is ignored and the whole file sent with 200, as some servers do.</summary>
    public bool IgnoresRange;

    /// <summary>Set by a test: the next file download drops its connection after this many bytes of its body.</summary>
    public long CutAt = -1;

    /// <summary>Set by a test: the next file download is answered with 503.</summary>
    public bool Refuses;

    public UpdateServer(string folder, int port)
    {
        m_folder = folder;
        m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/moc/");
        m_listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
        using (new UpdateServer(args.Length > 0 ? args[0] : ".", port))
        {
            Console.WriteLine("Serving " + Path.GetFullPath(args.Length > 0 ? args[0] : ".") + " at http://127.0.0.1:" + port + "/moc/ ; Enter stops.");
            Console.ReadLine();
        }
    }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await m_listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Substring("/moc/".Length);
        string file = path.StartsWith("version") ? "version.txt" : path;
        string full = Path.GetFullPath(Path.Combine(m_folder, file));
        HttpListenerResponse response = context.Response;
        if (!full.StartsWith(Path.GetFullPath(m_folder)) || !File.Exists(full))
        {
            response.StatusCode = 404;
            return;
        }
        if (Refuses && context.Request.HttpMethod == "GET" && file != "version.txt")
        {
            Refuses = false;
            response.StatusCode = 503;
            return;
        }
        byte[] bytes = File.ReadAllBytes(full);
        long start = 0;
        string range = context.Request.Headers["Range"];
        if (range != null && range.StartsWith("bytes=") && !IgnoresRange)
        {
            start = Math.Min(long.Parse(range.Substring(6).Split('-')[0]), bytes.Length);
            response.StatusCode = 206;
            response.AddHeader("Content-Range", "bytes " + start + "-" + (bytes.Length - 1) + "/" + bytes.Length);
        }
        response.ContentLength64 = bytes.Length - start;
        if (context.Request.HttpMethod != "HEAD")
        {
            long length = CutAt >= 0 && file != "version.txt" ? CutAt : bytes.Length - start;
            response.OutputStream.Write(bytes, (int)start, (int)length);
            if (length < bytes.Length - start)
            {
                CutAt = -1;
                response.Abort();
            }
        }
    }

    public void Dispose()
    {
        m_listener.Stop();
        m_listener.Close();
    }
}
