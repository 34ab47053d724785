// Stand-in for the vendor's web server that publishes the MacroWorks version file (MW.VersionXMLURL), on this machine only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace VersionServer
{
	/// <summary>
	/// Serves a version file at http://localhost:&lt;port&gt;/software/mw3Version.xml until stopped (or for the given seconds).
	/// MacroWorks reads it when the environment variable MW3_VERSION_URL names that address.
	/// Usage: VersionServer [port] [version file] [seconds]   (defaults: 8731, mw3Version.xml beside the exe, until Enter/kill)
	/// </summary>
	public static class Program
	{
		public const string Path = "/software/mw3Version.xml";

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 8731;
			string file = args.Length > 1 ? args[1] : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mw3Version.xml");
			int seconds = args.Length > 2 ? Convert.ToInt32(args[2]) : 0;
			using (Server server = new Server(port, File.ReadAllText(file)))
			{
				Console.WriteLine("Serving " + file + " at " + server.Url);
				if (seconds > 0)
					Thread.Sleep(seconds * 1000);
				else
					Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}

	/// <summary>
	/// The HTTP listener: GET of the version path answers the version file (text/xml), anything else 404.
	/// </summary>
	public class Server : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly byte[] content;
		private readonly Thread thread;

		public string Url { get; private set; }

		public Server(int port, string versionXml)
		{
			content = Encoding.UTF8.GetBytes(versionXml);
			Url = "http://localhost:" + port.ToString() + Program.Path;
			listener.Prefixes.Add("http://localhost:" + port.ToString() + "/");
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (ctx.Request.HttpMethod == "GET" && ctx.Request.Url.AbsolutePath == Program.Path)
				{
					ctx.Response.ContentType = "text/xml; charset=utf-8";
					ctx.Response.ContentLength64 = content.Length;
					ctx.Response.OutputStream.Write(content, 0, content.Length);
				}
				else
				{
					ctx.Response.StatusCode = 404;
				}
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
