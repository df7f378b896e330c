using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElriBex.Proself.Connection;
using ElriBex.Proself.Connection.Log;
using ElriBex.Proself.SyncTool;
using ElriBex.Proself.SyncTool.Forms;
using ElriBex.Proself.SyncTool.OperateManager;
using ElriBex.Proself.SyncTool.Settings;
using ElriBex.Proself.SyncTool.Util.Inspect;
using Microsoft.Win32;
using Xunit;

namespace SyncTool.Tests
{
	[Collection("server")]
	public class SyncToolTests
	{
		private readonly Server server;
		private readonly string appData = Temp.Make("appdata");

		public SyncToolTests(Server server)
		{
			this.server = server;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
		}

		private string Root { get { return "http://127.0.0.1:" + server.HttpPort + "/"; } }

		private static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Call(object o, string name)
		{
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { o, EventArgs.Empty });
		}

		private static void Wait(Thread t)
		{
			while (t != null && t.IsAlive)
			{
				Thread.Sleep(50);
				Application.DoEvents();
			}
		}

		/// <summary>
		/// The sync as Form1 starts a scheduled one, with the actions given instead of Conform.
		/// </summary>
		private FileSyncManager Sync(string local, string folder, string record, WebDAVConnection conn, bool listOnly)
		{
			FileSyncManager m = new FileSyncManager(local + "\\", folder.TrimEnd('/') + "/", Root, record, conn, true, false, false,
				FileOperate.Download, FileOperate.Upload, FileOperate.Delete);
			Wait(listOnly ? m.Sync(true) : m.Start());
			return m;
		}

		[Fact]
		public void SyncCarriesChangesBothWaysAndThenTransfersNothing()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Temp.Make("local"), record = Path.Combine(Temp.Make("rec"), "sync.psi");
			File.WriteAllText(Path.Combine(local, "a.txt"), "a");
			Directory.CreateDirectory(Path.Combine(local, "sub"));
			File.WriteAllText(Path.Combine(local, "sub", "b.txt"), "b");
			Sync(local, folder, record, conn, false);
			Assert.True(conn.FileExsists(folder + "a.txt"));
			Assert.True(conn.FileExsists(folder + "sub/b.txt"));
			Assert.True(File.Exists(record));

			// new on the server, deleted locally, changed on both sides (the conflict action downloads)
			string other = Path.Combine(Temp.Make("other"), "c.txt");
			File.WriteAllText(other, "server");
			conn.FileUpload(other, folder + "sub/c.txt", 0, false).Thread.Join();
			conn.FileUpload(other, folder + "sub/b.txt", 0, false).Thread.Join();
			conn.PutProperty(folder + "sub/b.txt", "SyncDate", DateTime.UtcNow.AddSeconds(20).ToString("r"), "http://www.syncvendor.example/proself/");
			File.WriteAllText(Path.Combine(local, "sub", "b.txt"), "local");
			File.SetLastWriteTime(Path.Combine(local, "sub", "b.txt"), DateTime.Now.AddSeconds(10));
			File.Delete(Path.Combine(local, "a.txt"));
			Sync(local, folder, record, conn, false);
			Assert.Equal("server", File.ReadAllText(Path.Combine(local, "sub", "c.txt")));
			Assert.Equal("server", File.ReadAllText(Path.Combine(local, "sub", "b.txt")));
			Assert.False(conn.FileExsists(folder + "a.txt"));

			Assert.Empty(Sync(local, folder, record, conn, true).ModifiedItems);
		}

		[Fact]
		public void SyncListShowsWhatWillHappen()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Temp.Make("local"), record = Path.Combine(Temp.Make("rec"), "sync.psi");
			File.WriteAllText(Path.Combine(local, "up.txt"), "u");
			string other = Path.Combine(Temp.Make("other"), "down.txt");
			File.WriteAllText(other, "d");
			conn.FileUpload(other, folder + "down.txt", 0, false).Thread.Join();

			FileSyncManager m = Sync(local, folder, record, conn, true);
			ListView list = (ListView)new SyncList(m).Controls[0];
			Hashtable shown = new Hashtable();
			foreach (ListViewItem item in list.Items) shown[item.Text] = item.SubItems[1].Text;
			Assert.Equal("Upload", shown["/up.txt"]);
			Assert.Equal("Download", shown["/down.txt"]);
			Assert.False(File.Exists(Path.Combine(local, "down.txt")));
		}

		[Fact]
		public void OptionsOkFindsTheServerRootAndWritesTheSettings()
		{
			string folder;
			server.Connect(out folder);
			Option option = new Option();
			((TextBox)Field(option, "textBox1")).Text = Temp.Make("local");
			((TextBox)Field(option, "textBox2")).Text = folder;
			((CheckBox)Field(option, "checkBox2")).Checked = true;
			((TextBox)Field(option, "textBox3")).Text = "user";
			((TextBox)Field(option, "textBox4")).Text = "pass";
			Call(option, "button1_Click");

			string ini = File.ReadAllText(SettingFile.GetDefaultSettingFilePath());
			Assert.DoesNotContain("Password = pass", ini);
			SettingFile setting = new SettingFile();
			Assert.True(setting.Load(SettingFile.GetDefaultSettingFilePath()));
			Assert.Equal(Root, setting.ServerRoot);
			Assert.Equal("pass", setting.AuthInfo.Password);
		}

		[Fact]
		public void SettingsSurviveSaveAndLoad()
		{
			SettingFile s = new SettingFile();
			s.LocalPath = "C:\\data\\";
			s.ServerPath = "http://server/${user}/dir/";
			s.AuthInfo.UsrAcc = "alice";
			s.AuthInfo.Password = "secret";
			s.UseProxy = true;
			s.ProxyAddress = "http://proxy:8080";
			s.UseProxyAuth = true;
			s.ProxyAuth.UsrAcc = "p";
			s.ProxyAuth.Password = "pp";
			s.Policy.UntrustRoot = true;
			s.Schedule.Add(new ScheduleSetting(Week.Monday, 9, 30));
			s.ActionConfrict = FileOperate.Download;
			s.ActionLocalDelete = FileOperate.Delete;
			s.SyncOnExit = true;
			s.LogManager.FileOption = true;
			string path = Path.Combine(Temp.Make("ini"), "sync.ini");
			s.Save(path);
			foreach (string line in File.ReadAllLines(path))
				Assert.True(line == "" || line.StartsWith("#") || line.Contains(" = "), line);
			Assert.DoesNotContain("secret", File.ReadAllText(path));

			SettingFile t = new SettingFile();
			Assert.True(t.Load(path));
			Assert.Equal("C:\\data", t.LocalPath);
			Assert.Equal("http://server/alice/dir", t.ServerPath);
			Assert.Equal("secret", t.AuthInfo.Password);
			Assert.Equal("pp", t.ProxyAuth.Password);
			Assert.Equal("http://proxy:8080/", t.ProxyAddress);
			Assert.True(t.Policy.UntrustRoot);
			Assert.False(t.Policy.Expired);
			Assert.Equal("1:9:30", ((ScheduleSetting)t.Schedule[0]).SaveToString());
			Assert.Equal(FileOperate.Download, t.ActionConfrict);
			Assert.Equal(FileOperate.Delete, t.ActionLocalDelete);
			Assert.Equal(FileOperate.Conform, t.ActionServerDelete);
			Assert.True(t.SyncOnExit);
			Assert.False(t.SyncOnStart);
			Assert.True(t.LogManager.FileOption);
			Assert.False(new SettingFile().Load(path + ".none"));
		}

		[Fact]
		public void ScheduleStartsASilentSyncAtItsMinute()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Temp.Make("local");
			File.WriteAllText(Path.Combine(local, "s.txt"), "s");
			SettingFile s = new SettingFile();
			s.LocalPath = local;
			s.ServerPath = folder;
			s.ServerRoot = Root;
			s.AuthInfo.UsrAcc = "user";
			s.AuthInfo.Password = "pass";
			s.SilentMode = true;
			s.ActionConfrict = FileOperate.Upload;
			s.ActionServerDelete = FileOperate.Upload;
			s.ActionLocalDelete = FileOperate.Download;
			DateTime now = DateTime.Now;
			s.Schedule.Add(new ScheduleSetting(Week.Allday, now.Hour, (now.Minute + 1) % 60));
			s.Schedule.Add(new ScheduleSetting((Week)(int)now.DayOfWeek, -1, now.Minute));
			s.Save(SettingFile.GetDefaultSettingFilePath());

			Form1 form = new Form1();
			try
			{
				Call(form, "timer1_Tick");
				while (Field(form, "sync") != null)
				{
					Thread.Sleep(50);
					Application.DoEvents();
				}
				Assert.True(conn.FileExsists(folder + "s.txt"));
			}
			finally
			{
				form.NotifyIcon.Dispose();
			}
		}

		[Fact]
		public void SchedulesParseMatchAndSort()
		{
			Assert.Equal((int)DayOfWeek.Saturday, (int)Week.Saturday);
			ScheduleSetting monday = new ScheduleSetting("1:9:30");
			Assert.Equal(Week.Monday, monday.Week);
			Assert.Equal("Every Monday at 9h 30 min", monday.ToString());
			Assert.Equal("Every day every hour 0 min", new ScheduleSetting("bad").ToString());
			Assert.True(monday.Match(Week.Monday, 9, 30));
			Assert.True(monday.Match(Week.Allday, -1, 30));
			Assert.False(monday.Match(Week.Tuesday, 9, 30));
			Assert.False(monday.Match(Week.Monday, 10, 30));

			ScheduleSetting[] list = { monday, new ScheduleSetting(Week.Monday, -1, 0), new ScheduleSetting(Week.Allday, 5, 0), new ScheduleSetting(Week.Sunday, 9, 0) };
			Array.Sort(list);
			Assert.Equal(new string[] { "7:5:0", "0:9:0", "1:-1:0", "1:9:30" }, Array.ConvertAll(list, s => s.SaveToString()));
		}

		[Fact]
		public void InspectFileFindsNewChangedDeletedAndConflictingFiles()
		{
			string dir = Temp.Make("inspect") + "/", record = Path.Combine(Temp.Make("rec"), "sync.psi");
			Directory.CreateDirectory(dir + "sub");
			File.WriteAllText(dir + "a.txt", "a");
			File.WriteAllText(dir + "b.txt", "b");
			File.WriteAllText(dir + "sub/c.txt", "c");
			InspectFile first = new InspectFile();
			first.CheckSyncInfo(dir, false);
			Assert.Equal(FileDataInfo.STATE_NEW, first.GetFileUpDate("/a.txt").State);
			Assert.Equal(FileDataInfo.STATE_NEW | FileDataInfo.STATE_FOLDER, first.GetFileUpDate("/sub").State);
			Assert.NotNull(first.GetFileUpDate("sub/c.txt"));
			first.WriteSyncInfo(record);

			DateTime t = File.GetLastWriteTime(dir + "a.txt");
			File.SetLastWriteTime(dir + "a.txt", t.AddSeconds(2));
			File.SetLastWriteTime(dir + "b.txt", t.AddSeconds(5));
			File.SetLastWriteTime(dir + "sub/c.txt", t.AddSeconds(-5));
			File.WriteAllText(dir + "d.txt", "d");
			File.Delete(dir + "a.txt");
			File.WriteAllText(dir + "a.txt", "a");
			File.SetLastWriteTime(dir + "a.txt", t.AddSeconds(2));
			Directory.Delete(dir + "sub", true);
			InspectFile next = new InspectFile();
			Assert.True(next.ReadSyncInfo(record));
			next.CheckSyncInfo(dir, false);
			Assert.False(next.GetFileUpDate("/a.txt").Update);
			Assert.Equal(FileDataInfo.STATE_UPDATE, next.GetFileUpDate("/b.txt").State);
			Assert.Equal(FileDataInfo.STATE_DELETE, next.GetFileUpDate("sub/c.txt").State);
			Assert.Equal(FileDataInfo.STATE_NEW, next.GetFileUpDate("/d.txt").State);
			Assert.Equal(3, next.ModifiedItems.Count - 1);

			// The other side changed b.txt too: a conflict.
			InspectFile other = new InspectFile();
			FileDataInfo changed = new FileDataInfo();
			changed.FileData.FileName = "/b.txt";
			changed.State = FileDataInfo.STATE_UPDATE;
			other.AppendFileUpDate(changed);
			next.CompareSyncInfo(other);
			Assert.Equal(FileDataInfo.STATE_UPDATE | FileDataInfo.STATE_COMPETITION, next.GetFileUpDate("/b.txt").State);
			Assert.Equal(FileDataInfo.STATE_NEW, next.GetFileUpDate("/d.txt").State);
		}

		private static object Language()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\ElriBex\\Proself SyncTool"))
				return key.GetValue("Language");
		}

		[Fact]
		public void TrayStartsWithItsMenuAndSwitchesLanguage()
		{
			Form1 form = new Form1();
			try
			{
				Menu.MenuItemCollection items = form.NotifyIcon.ContextMenu.MenuItems;
				Assert.Equal(13, items.Count);
				Assert.Equal(3, items[5].MenuItems.Count);
				Assert.NotNull(form.NotifyIcon.Icon);
				Assert.True(((System.Windows.Forms.Timer)Field(form, "timer1")).Enabled);

				Call(form, "menuLangJa_Click");
				Assert.Equal("同期(&S)", items[0].Text);
				Assert.Equal("ja", Language());
				Assert.StartsWith("同期", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Form1), 1));
				Call(form, "menuLangEn_Click");
				Assert.Equal("&Sync", items[0].Text);
				Assert.Equal("en", Language());
				Assert.Equal("A synchronization is already running.", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Form1), 1));
			}
			finally
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\ElriBex\\Proself SyncTool"))
					key.DeleteValue("Language", false);
				form.NotifyIcon.Dispose();
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
			}
		}

		[Fact]
		public void AboutShowsProductAndVersion()
		{
			About about = new About();
			about.Show();
			Assert.Equal("About Proself SyncTool", about.Text);
			Assert.Contains(typeof(Form1).Assembly.GetName().Version.ToString(), ((Label)Field(about, "VerValueLabel")).Text);
			about.Close();
		}

		[Fact]
		public void CommandLineBuildsTheBackgroundSetting()
		{
			string folder;
			server.Connect(out folder);
			Assert.Null(new CommandLineManager(new string[] { "/B", "/L", "loc" }).Parse());
			CommandLineManager mng = new CommandLineManager(new string[] { "/B", "/L", "loc", "/S", folder, "/F", "r.psi", "/U", "user", "/P", "pass", "/D", "l.txt", "/Z", "/C1", "2", "/C2", "1", "/C3", "3" });
			SettingFile s = mng.Parse();
			Assert.Same(s, mng.Setting);
			Assert.Equal(Root, s.ServerRoot);
			Assert.Equal("r.psi", s.SyncInfo);
			Assert.True(s.BackupMode);
			Assert.False(s.RemoveMode);
			Assert.True(s.LogManager.FileOption);
			Assert.Equal(FileOperate.Download, s.ActionConfrict);
			Assert.Equal(FileOperate.Upload, s.ActionServerDelete);
			Assert.Equal(FileOperate.Delete, s.ActionLocalDelete);
		}
	}
}
