// Stand-in for the vendor's web server that publishes the MacroWorks version file (MW.VersionXMLURL), on this machine only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace VersionServer
{
	/// <summary>
	/// Serves mw3Version.xml (beside the exe) at http://localhost:8731/software/mw3Version.xml until killed.
	/// MacroWorks reads it when the environment variable MW3_VERSION_URL names that address.
	/// </summary>
	public static class Program
	{
		public const string Path = "/software/mw3Version.xml";

		public static int Main()
		{
			string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mw3Version.xml");
			using (Server server = new Server(8731, File.ReadAllText(file)))
			{
				Console.WriteLine("Serving " + file + " at " + server.Url);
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
