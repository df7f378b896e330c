using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ElriBex.Proself.Connection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyncTool.Tests
{
	/// <summary>
	/// Starts the WebDAV stand-in (stubs/webdav) once for all tests and stops it after them.
	/// </summary>
	public class Server : IDisposable
	{
		public static readonly string Root = FindRoot();
		public readonly string Dir = Temp.Make("dav");
		public readonly int HttpPort = FreePort(), HttpsPort = FreePort(), ProxyPort = FreePort();

		public Server()
		{
			Run("start " + Dir + " " + HttpPort + " " + HttpsPort + " " + ProxyPort);
			ElriBex.Proself.SyncTool.Constants.LoadResource();
		}

		public void Dispose()
		{
			Run("stop " + Dir);
			try { Directory.Delete(Path.GetDirectoryName(Dir), true); } catch (IOException) { }
		}

		public string Http { get { return "http://127.0.0.1:" + HttpPort + "/dav/"; } }
		public string Https { get { return "https://localhost:" + HttpsPort + "/"; } }

		/// <summary>
		/// A connection signed in as the stand-in's user, with a new folder of its own.
		/// </summary>
		public WebDAVConnection Connect(out string folder)
		{
			WebDAVConnection conn = new WebDAVConnection(new CustomCertificatePolicy(), new ElriBex.Proself.Connection.Log.LogManager());
			conn.AddCredential("user", "pass");
			folder = Http + Guid.NewGuid().ToString("N") + "/";
			conn.FileMakeDirectory(folder);
			return conn;
		}

		private void Run(string args)
		{
			Process p = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "stubs/webdav/webdav.sh") + " " + args) { UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		private static string FindRoot()
		{
			foreach (System.Reflection.AssemblyMetadataAttribute a in typeof(Server).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
				if (a.Key == "Root") return Path.GetFullPath(a.Value.Replace('\\', '/'));
			return null;
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<Server>
	{
	}

	/// <summary>
	/// Answers each modal window (a message box too) that opens while an action runs, on any
	/// thread, and returns their captions in order.
	/// </summary>
	public static class Dialogs
	{
		public static List<string> Answer(DialogResult answer, Action action)
		{
			List<string> captions = new List<string>();
			HashSet<Form> answered = new HashSet<Form>();
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form[] open;
				try { open = Application.OpenForms.Cast<Form>().ToArray(); }
				catch (InvalidOperationException) { return; } // a form opened or closed meanwhile: the next tick sees it
				foreach (Form f in open)
					if (f.Modal && answered.Add(f))
					{
						captions.Add(f.Text);
						f.BeginInvoke((MethodInvoker)delegate { f.DialogResult = answer; });
					}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			return captions;
		}
	}

	public static class Temp
	{
		public static string Make(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "synctool-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
