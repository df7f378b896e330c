/*
 * Drives the sync tool in-process against the shared WebDAV server. It covers FileSyncManager
 * runs, the SyncList view, the Option and tray Form1 windows, SettingFile round trips, schedules,
 * InspectFile change detection and CommandLineManager. Each instance gives XDG_CONFIG_HOME its own
 * temp folder and sets the UI culture to English, so default setting paths start empty and
 * captions compare as English text. Private fields and click handlers are reached by reflection.
 * Background runs are awaited by polling with Application.DoEvents, which keeps form messages and
 * the Dialogs timer working on the test thread.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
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
			// The default settings and record paths of this test then resolve inside appData.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
		}

		/// <summary>
		/// The server root without /dav/, the value ServerRoot should hold.
		/// </summary>
		private string Root { get { return "http://127.0.0.1:" + server.HttpPort + "/"; } }

		private static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Call(object o, string name)
		{
			// Handlers are called as if the object raised its own event, with EventArgs.Empty.
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { o, EventArgs.Empty });
		}

		private static void Wait(Thread t)
		{
			// Polling with DoEvents, not Join, lets the forms and the Dialogs timer handle their
			// messages while the thread runs; a null thread returns at once.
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
			// local gets a trailing backslash, and folder exactly one trailing slash.
			FileSyncManager m = new FileSyncManager(local + "\\", folder.TrimEnd('/') + "/", Root, record, conn, true, false, false,
				FileOperate.Download, FileOperate.Upload, FileOperate.Delete);
			// Sync(true) only works out ModifiedItems without transferring; Start performs the
			// whole sync.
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
			// The first run uploads both files and writes the record.
			Sync(local, folder, record, conn, false);
			Assert.True(conn.FileExsists(folder + "a.txt"));
			Assert.True(conn.FileExsists(folder + "sub/b.txt"));
			Assert.True(File.Exists(record));

			// new on the server, deleted locally, changed on both sides (the conflict action downloads)
			string other = Path.Combine(Temp.Make("other"), "c.txt");
			File.WriteAllText(other, "server");
			conn.FileUpload(other, folder + "sub/c.txt", 0, false).Thread.Join();
			conn.FileUpload(other, folder + "sub/b.txt", 0, false).Thread.Join();
			// A SyncDate 20 s ahead, in RFC 1123 form, marks the server copy as changed after the
			// record. The local write time 10 s ahead marks the local copy changed too, so b.txt
			// conflicts.
			conn.PutProperty(folder + "sub/b.txt", "SyncDate", DateTime.UtcNow.AddSeconds(20).ToString("r"), "http://www.syncvendor.example/proself/");
			File.WriteAllText(Path.Combine(local, "sub", "b.txt"), "local");
			File.SetLastWriteTime(Path.Combine(local, "sub", "b.txt"), DateTime.Now.AddSeconds(10));
			File.Delete(Path.Combine(local, "a.txt"));
			Sync(local, folder, record, conn, false);
			Assert.Equal("server", File.ReadAllText(Path.Combine(local, "sub", "c.txt")));
			Assert.Equal("server", File.ReadAllText(Path.Combine(local, "sub", "b.txt")));
			Assert.False(conn.FileExsists(folder + "a.txt"));

			// With both sides matching the record, a list-only run finds nothing to do.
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
			// The view's first control is the list: item text is the path from the sync root, and
			// sub-item 1 names the action.
			ListView list = (ListView)new SyncList(m).Controls[0];
			Hashtable shown = new Hashtable();
			foreach (ListViewItem item in list.Items) shown[item.Text] = item.SubItems[1].Text;
			Assert.Equal("Upload", shown["/up.txt"]);
			Assert.Equal("Download", shown["/down.txt"]);
			// Listing alone downloads nothing.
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
			// The click saves the settings to the default file read below.
			Call(option, "button1_Click");

			string ini = File.ReadAllText(SettingFile.GetDefaultSettingFilePath());
			// The password is not stored as plain text, yet Load gives it back.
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
			// Every line must be blank, a # comment or a "key = value" pair.
			foreach (string line in File.ReadAllLines(path))
				Assert.True(line == "" || line.StartsWith("#") || line.Contains(" = "), line);
			// The account password must not appear as plain text.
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
			// A schedule saves as week:hour:minute, Monday being 1.
			Assert.Equal("1:9:30", ((ScheduleSetting)t.Schedule[0]).SaveToString());
			Assert.Equal(FileOperate.Download, t.ActionConfrict);
			Assert.Equal(FileOperate.Delete, t.ActionLocalDelete);
			// An action never set loads as Conform, just as SyncOnStart loads false.
			Assert.Equal(FileOperate.Conform, t.ActionServerDelete);
			Assert.True(t.SyncOnExit);
			Assert.False(t.SyncOnStart);
			Assert.True(t.LogManager.FileOption);
			// A missing file makes Load return false.
			Assert.False(new SettingFile().Load(path + ".none"));

			// The open handle with FileShare.None blocks writing, so Save shows one "Settings"
			// message box and returns false.
			using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
				Assert.Equal(new[] { "Settings" }, Dialogs.Answer(DialogResult.OK, () => Assert.False(s.Save(path))));
		}

		/// <summary>
		/// Settings for a local folder and a stand-in folder, signed in as the stand-in's user.
		/// </summary>
		private SettingFile Setting(string local, string folder)
		{
			SettingFile s = new SettingFile();
			s.LocalPath = local;
			s.ServerPath = folder;
			s.ServerRoot = Root;
			s.AuthInfo.UsrAcc = "user";
			s.AuthInfo.Password = "pass";
			return s;
		}

		[Fact]
		public void ScheduleStartsASilentSyncAtItsMinute()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Temp.Make("local");
			File.WriteAllText(Path.Combine(local, "s.txt"), "s");
			SettingFile s = Setting(local, folder);
			s.SilentMode = true;
			s.ActionConfrict = FileOperate.Upload;
			s.ActionServerDelete = FileOperate.Upload;
			s.ActionLocalDelete = FileOperate.Download;
			DateTime now = DateTime.Now;
			// The first entry names the next minute, wrapping 59 to 0, and does not match now. The
			// second matches today at any hour (-1) and this minute.
			s.Schedule.Add(new ScheduleSetting(Week.Allday, now.Hour, (now.Minute + 1) % 60));
			s.Schedule.Add(new ScheduleSetting((Week)(int)now.DayOfWeek, -1, now.Minute));
			s.Save(SettingFile.GetDefaultSettingFilePath());

			Form1 form = new Form1();
			try
			{
				// One tick checks the schedule; the private field sync holds the running manager
				// and goes back to null when it ends.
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
				// Disposing the icon keeps the tray icon from outliving the test.
				form.NotifyIcon.Dispose();
			}
		}

		private void WaitForSync(Form1 form)
		{
			while (Field(form, "sync") != null)
			{
				Thread.Sleep(50);
				Application.DoEvents();
			}
		}

		[Fact]
		public void MaintenanceEmptiesOneSideThenSyncs()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			string local = Temp.Make("local"), record = SettingFile.GetDefaultSyncInfoFilePath();
			File.WriteAllText(Path.Combine(local, "l.txt"), "l");
			string other = Path.Combine(Temp.Make("other"), "s.txt");
			File.WriteAllText(other, "s");
			conn.FileUpload(other, folder + "s.txt", 0, false).Thread.Join();
			SettingFile s = Setting(local, folder);
			s.Save(SettingFile.GetDefaultSettingFilePath());

			Form1 form = new Form1();
			try
			{
				// A record that cannot be deleted stops both before anything is removed.
				Directory.CreateDirectory(record);
				// A directory at the record path cannot be deleted as a file, so each command
				// shows its confirmation and then an error.
				Assert.Equal(new[] { "Download all", "Error" }, Dialogs.Answer(DialogResult.Yes, () => Call(form, "menuDownloadAll_Click")));
				Assert.True(File.Exists(Path.Combine(local, "l.txt")));
				Assert.Equal(new[] { "Upload all", "Error" }, Dialogs.Answer(DialogResult.Yes, () => Call(form, "menuUploadAll_Click")));
				Assert.True(conn.FileExsists(folder + "s.txt"));
				Directory.Delete(record);

				// So does a sync that is still running.
				FieldInfo sync = typeof(Form1).GetField("sync", BindingFlags.NonPublic | BindingFlags.Instance);
				// Any non-null sync value counts, and the refusal is a message captioned SyncTool.
				sync.SetValue(form, new FileSyncManager(local + "\\", folder, Root, record, conn, true, false, false));
				Assert.Equal(new[] { "Download all", "SyncTool" }, Dialogs.Answer(DialogResult.Yes, () => Call(form, "menuDownloadAll_Click")));
				Assert.True(File.Exists(Path.Combine(local, "l.txt")));
				Assert.Equal(new[] { "Upload all", "SyncTool" }, Dialogs.Answer(DialogResult.Yes, () => Call(form, "menuUploadAll_Click")));
				Assert.True(conn.FileExsists(folder + "s.txt"));
				sync.SetValue(form, null);

				File.WriteAllText(record, "");
				// Reset, once confirmed, deletes the record.
				Dialogs.Answer(DialogResult.Yes, () => Call(form, "menuReset_Click"));
				Assert.False(File.Exists(record));

				// Download all makes the local folder a copy of the server: l.txt goes and s.txt
				// arrives.
				Dialogs.Answer(DialogResult.Yes, () => { Call(form, "menuDownloadAll_Click"); WaitForSync(form); });
				Assert.False(File.Exists(Path.Combine(local, "l.txt")));
				Assert.Equal("s", File.ReadAllText(Path.Combine(local, "s.txt")));

				File.WriteAllText(Path.Combine(local, "u.txt"), "u");
				conn.FileUpload(other, folder + "gone.txt", 0, false).Thread.Join();
				// Upload all makes the server a copy of the local folder. gone.txt goes, s.txt
				// stays because it is now local, and u.txt arrives.
				Dialogs.Answer(DialogResult.Yes, () => { Call(form, "menuUploadAll_Click"); WaitForSync(form); });
				Assert.False(conn.FileExsists(folder + "gone.txt"));
				Assert.True(conn.FileExsists(folder + "s.txt"));
				Assert.True(conn.FileExsists(folder + "u.txt"));
			}
			finally
			{
				form.NotifyIcon.Dispose();
			}
		}

		/// <summary>
		/// A WebDAV request the program itself never sends (LOCK, UNLOCK); returns the Lock-Token header.
		/// </summary>
		private static string Dav(string method, string url, string lockToken)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			// This raw request carries Basic credentials itself, built from "user:pass".
			request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("user:pass"));
			if (lockToken != null)
				request.Headers["Lock-Token"] = lockToken;
			else
			{
				// The LOCK body asks for an exclusive write lock; UNLOCK sends back the token that
				// LOCK returned.
				byte[] body = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><D:lockinfo xmlns:D=\"DAV:\"><D:lockscope><D:exclusive/></D:lockscope><D:locktype><D:write/></D:locktype></D:lockinfo>");
				request.ContentType = "text/xml";
				request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream())
					stream.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
				return response.Headers["Lock-Token"];
		}

		[Fact]
		public void BackupModeMovesOnlyWhatReachedTemp()
		{
			string folder;
			WebDAVConnection conn = server.Connect(out folder);
			// The manager is given the Backup folder; uploads land first in the matching Temp
			// folder and are then moved into Backup.
			string backup = folder + "Backup/photos/", temp = folder + "Temp/photos/";
			conn.FileMakeDirectory(folder + "Backup/");
			conn.FileMakeDirectory(backup);
			string local = Temp.Make("local"), record = Path.Combine(Temp.Make("rec"), "sync.psi");
			Func<FileSyncManager> backupRun = delegate
			{
				FileSyncManager m = new FileSyncManager(local + "\\", backup, Root, record, conn, true, true, false,
					FileOperate.Download, FileOperate.Upload, FileOperate.Delete);
				// Yes answers any question the run asks, including letting it go past a failure.
				Dialogs.Answer(DialogResult.Yes, () => Wait(m.Start()));
				return m;
			};
			File.WriteAllText(Path.Combine(local, "p1.txt"), "1");
			backupRun();
			Assert.True(conn.FileExsists(backup + "p1.txt"));

			// The backup copy is locked, so the move from Temp fails: the new upload stays in Temp and the run ends in error.
			string token = Dav("LOCK", backup + "p1.txt", null);
			File.WriteAllText(Path.Combine(local, "p1.txt"), "11");
			File.SetLastWriteTime(Path.Combine(local, "p1.txt"), DateTime.Now.AddSeconds(10));
			// Form1.Result is static, so it is reset before the run that should set it to 3.
			Form1.Result = 0;
			backupRun();
			Assert.Equal(3, Form1.Result);
			Assert.True(conn.FileExsists(temp + "p1.txt"));
			Dav("UNLOCK", backup + "p1.txt", token);

			// The backup copy is then deleted: the copy still in Temp is moved, and every item ends finished.
			conn.FileRemove(backup + "p1.txt");
			Assert.All(backupRun().ModifiedItems.Cast<FileDataInfo>(), item => Assert.True(item.OperateFinished));
			Assert.True(conn.FileExsists(backup + "p1.txt"));

			// An upload to Temp that fails, and that the user lets the run go past, is neither finished nor moved.
			conn.FileMakeDirectory(temp + "p2.txt/");
			File.WriteAllText(Path.Combine(local, "p2.txt"), "2");
			FileDataInfo p2 = backupRun().ModifiedItems.Cast<FileDataInfo>().Single(item => item.FileData.FileName == "/p2.txt");
			Assert.False(p2.OperateFinished);
			Assert.False(conn.FileExsists(backup + "p2.txt"));
		}

		[Fact]
		public void SchedulesParseMatchAndSort()
		{
			// Week shares DayOfWeek's numbers.
			Assert.Equal((int)DayOfWeek.Saturday, (int)Week.Saturday);
			ScheduleSetting monday = new ScheduleSetting("1:9:30");
			Assert.Equal(Week.Monday, monday.Week);
			Assert.Equal("Every Monday at 9h 30 min", monday.ToString());
			// Unparsable text gives every day, every hour and minute 0.
			Assert.Equal("Every day every hour 0 min", new ScheduleSetting("bad").ToString());
			Assert.True(monday.Match(Week.Monday, 9, 30));
			// In a query, Allday and hour -1 act as wildcards.
			Assert.True(monday.Match(Week.Allday, -1, 30));
			Assert.False(monday.Match(Week.Tuesday, 9, 30));
			Assert.False(monday.Match(Week.Monday, 10, 30));

			ScheduleSetting[] list = { monday, new ScheduleSetting(Week.Monday, -1, 0), new ScheduleSetting(Week.Allday, 5, 0), new ScheduleSetting(Week.Sunday, 9, 0) };
			Array.Sort(list);
			// Sorting puts Allday (7) first, then Sunday and Monday; within Monday, hour -1 sorts
			// before 9.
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
			// Without a record every entry is new, and sub is also flagged as a folder.
			first.CheckSyncInfo(dir, false);
			Assert.Equal(FileDataInfo.STATE_NEW, first.GetFileUpDate("/a.txt").State);
			Assert.Equal(FileDataInfo.STATE_NEW | FileDataInfo.STATE_FOLDER, first.GetFileUpDate("/sub").State);
			// Paths are found with or without the leading slash.
			Assert.NotNull(first.GetFileUpDate("sub/c.txt"));
			first.WriteSyncInfo(record);

			DateTime t = File.GetLastWriteTime(dir + "a.txt");
			// a.txt, though recreated, is only 2 s off the record and not an update, while b.txt
			// at 5 s off is one. c.txt goes with sub and shows as deleted.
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
			// ModifiedItems holds four entries, one more than the three files checked above.
			Assert.Equal(3, next.ModifiedItems.Count - 1);

			// The other side changed b.txt too: a conflict.
			InspectFile other = new InspectFile();
			FileDataInfo changed = new FileDataInfo();
			changed.FileData.FileName = "/b.txt";
			changed.State = FileDataInfo.STATE_UPDATE;
			other.AppendFileUpDate(changed);
			// An entry changed on both sides gains STATE_COMPETITION; d.txt, changed only here,
			// stays new.
			next.CompareSyncInfo(other);
			Assert.Equal(FileDataInfo.STATE_UPDATE | FileDataInfo.STATE_COMPETITION, next.GetFileUpDate("/b.txt").State);
			Assert.Equal(FileDataInfo.STATE_NEW, next.GetFileUpDate("/d.txt").State);
		}

		private static object Language()
		{
			// Reads the language the tray stores under the current user's registry key.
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
				// Thirteen menu entries, the sixth with three sub-entries.
				Assert.Equal(13, items.Count);
				Assert.Equal(3, items[5].MenuItems.Count);
				Assert.NotNull(form.NotifyIcon.Icon);
				Assert.True(((System.Windows.Forms.Timer)Field(form, "timer1")).Enabled);

				// Switching language relabels the menu, stores the choice in the registry and
				// changes the messages that follow.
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
				// The stored language is removed and the culture reset, so later tests start in
				// English.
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
			// The version label shows the assembly version.
			Assert.Contains(typeof(Form1).Assembly.GetName().Version.ToString(), ((Label)Field(about, "VerValueLabel")).Text);
			about.Close();
		}

		[Fact]
		public void CommandLineBuildsTheBackgroundSetting()
		{
			string folder;
			server.Connect(out folder);
			// /L alone lacks the server folder and credentials, so Parse gives null.
			Assert.Null(new CommandLineManager(new string[] { "/B", "/L", "loc" }).Parse());
			CommandLineManager mng = new CommandLineManager(new string[] { "/B", "/L", "loc", "/S", folder, "/F", "r.psi", "/U", "user", "/P", "pass", "/D", "l.txt", "/Z", "/C1", "2", "/C2", "1", "/C3", "3" });
			SettingFile s = mng.Parse();
			Assert.Same(s, mng.Setting);
			// ServerRoot is derived from the /S folder, as the options form does.
			Assert.Equal(Root, s.ServerRoot);
			Assert.Equal("r.psi", s.SyncInfo);
			// /Z turns on BackupMode.
			Assert.True(s.BackupMode);
			Assert.False(s.RemoveMode);
			Assert.True(s.LogManager.FileOption);
			// /C1 2, /C2 1 and /C3 3 are FileOperate numbers: 2 Download for conflicts, 1 Upload
			// for server deletions, 3 Delete for local deletions.
			Assert.Equal(FileOperate.Download, s.ActionConfrict);
			Assert.Equal(FileOperate.Upload, s.ActionServerDelete);
			Assert.Equal(FileOperate.Delete, s.ActionLocalDelete);
		}
	}
}
