/*
 * Starts SyncTool.exe and SyncToolBackup.exe under mono in a fresh working directory. It then
 * checks their exit codes, the files they leave and the server contents through a
 * WebDAVConnection. XDG_CONFIG_HOME is the relative "cfg", so per-user settings and records land
 * under that directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using ElriBex.Proself.Connection;
using ElriBex.Proself.Connection.Log;
using Xunit;

namespace SyncTool.Tests
{
	/// <summary>
	/// SyncTool.exe /B and SyncToolBackup.exe started as their users start them.
	/// </summary>
	[Collection("server")]
	public class ProgramTests
	{
		private readonly Server server;
		/// <summary>
		/// xUnit builds a new instance for each test, so every test runs the programs in its own
		/// folder.
		/// </summary>
		private readonly string dir = Temp.Make("run");

		public ProgramTests(Server server) { this.server = server; }

		private int Run(string exe, string args)
		{
			return Run(Path.Combine(Server.Root, "bin", "Debug", exe), args, false);
		}

		/// <summary>
		/// With clickOk, the OK button of each message box that the program shows is clicked (xdotool).
		/// </summary>
		private int Run(string path, string args, bool clickOk)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", path + " " + args);
			info.UseShellExecute = false;
			info.WorkingDirectory = dir;
			// MONO_IOMAP=all lets Mono map Windows-style paths and mismatched case onto Linux
			// files.
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			info.EnvironmentVariables["XDG_CONFIG_HOME"] = "cfg";
			Process p = Process.Start(info);
			// Polled every 250 ms, a run gets 480 polls, about two minutes, before it is killed
			// and the test fails.
			for (int i = 0; !p.WaitForExit(250); i++)
			{
				if (i == 480)
				{
					p.Kill();
					Assert.Fail(path + " " + args + " did not end");
				}
				// Between polls, xdotool moves into the first visible window named exactly OK and
				// clicks it, so message boxes cannot stall a run.
				if (clickOk)
					Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name ^OK$ mousemove --window %1 5 5 click 1") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }).WaitForExit();
			}
			return p.ExitCode;
		}

		[Fact]
		public void CommandLineSyncsWithoutTheTrayAndLogs()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			Directory.CreateDirectory(Path.Combine(dir, "loc", "sub"));
			File.WriteAllText(Path.Combine(dir, "loc", "sub", "a.txt"), "a");
			string args = "/B /L loc /S " + folder + " /F rec/sync.psi /U user /P pass /D log.txt /N";
			Assert.Equal(0, Run("SyncTool.exe", args));
			Assert.True(conn.FileExsists(folder + "sub/a.txt"));
			// The log named by /D must record the PUT of the uploaded file.
			Assert.Contains("PUT " + folder + "sub/a.txt", File.ReadAllText(Path.Combine(dir, "log.txt")));

			// Without a server folder and credentials the run exits with 3.
			Assert.Equal(3, Run("SyncTool.exe", "/B /L loc /N"));
			// The same arguments plus /R remove the server folder and the local record file named
			// by /F.
			Assert.Equal(0, Run("SyncTool.exe", args + " /R"));
			Assert.False(conn.FileExsists(folder));
			Assert.False(File.Exists(Path.Combine(dir, "rec", "sync.psi")));
		}

		[Fact]
		public void BackupRunsSyncToolPerFolderInEachMode()
		{
			// The https stand-in's certificate is trusted for this run's own AppData (cfg) only.
			ProcessStartInfo trust = new ProcessStartInfo("cert-sync", "--user " + Path.Combine(server.Dir, "cert.pem")) { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = true };
			trust.EnvironmentVariables["XDG_CONFIG_HOME"] = "cfg";
			Process.Start(trust).WaitForExit();
			CustomCertificatePolicy policy = new CustomCertificatePolicy();
			// Only this test's own connection accepts the untrusted root here; the programs depend
			// on the cert-sync trust above.
			policy.UntrustRoot = true;
			WebDAVConnection conn = new WebDAVConnection(policy, new LogManager());
			conn.AddCredential("user", "pass");
			// Each level is created on its own, since a collection needs an existing parent.
			string backup = server.Https + "user/Backup/";
			conn.FileMakeDirectory(server.Https + "user/");
			conn.FileMakeDirectory(backup);
			conn.FileMakeDirectory(backup + "photos/");

			Directory.CreateDirectory(Path.Combine(dir, "data", "photos"));
			File.WriteAllText(Path.Combine(dir, "data", "photos", "p1.jpg"), "1");
			File.WriteAllText(Path.Combine(dir, "data", "photos", "p2.jpg"), "2");
			File.WriteAllText(Path.Combine(dir, "bk.xml"), "<uploadsetting><userinfo><useraccount>user</useraccount><userpassword>pass</userpassword></userinfo>"
				+ "<serverinfo><serverip>localhost:" + server.HttpsPort + "</serverip></serverinfo><targetfolders><folder>data/photos</folder></targetfolders></uploadsetting>");

			Assert.Equal(0, Run("SyncToolBackup.exe", "bk.xml /B"));
			Assert.True(conn.FileExsists(backup + "photos/p1.jpg"));
			// The record is named after the target folder's last segment and kept under
			// cfg/Uploader.
			Assert.True(File.Exists(Path.Combine(dir, "cfg", "Uploader", "photos.psi")));

			File.Delete(Path.Combine(dir, "data", "photos", "p1.jpg"));
			Assert.Equal(0, Run("SyncToolBackup.exe", "bk.xml /B"));
			Assert.False(conn.FileExsists(backup + "photos/p1.jpg"));
			// A file deleted locally leaves Backup and reappears under user/Trash at the same
			// relative path.
			Assert.True(conn.FileExsists(server.Https + "user/Trash/photos/p1.jpg"));

			Assert.Equal(0, Run("SyncToolBackup.exe", "bk.xml /R"));
			Assert.True(conn.FileExsists(backup + "photos/p2.jpg"));

			Assert.Equal(0, Run("SyncToolBackup.exe", "bk.xml /D"));
			// /D removes both the server folder and its record.
			Assert.False(conn.FileExsists(backup + "photos/"));
			Assert.False(File.Exists(Path.Combine(dir, "cfg", "Uploader", "photos.psi")));

			// A settings file it cannot read, or no SyncTool.exe beside the launcher: a message and 3.
			string launcher = Path.Combine(Server.Root, "bin", "Debug", "SyncToolBackup.exe"), lone = Path.Combine(dir, "lone");
			Assert.Equal(3, Run(launcher, "none.xml /B", true));
			Directory.CreateDirectory(lone);
			// A copy of the launcher alone in a folder has no SyncTool.exe beside it.
			File.Copy(launcher, Path.Combine(lone, "SyncToolBackup.exe"));
			Assert.Equal(3, Run(Path.Combine(lone, "SyncToolBackup.exe"), "bk.xml /B", true));
		}
	}
}
