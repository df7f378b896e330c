/*
 * Runs a tray-resident tool that synchronizes a local folder with a WebDAV server, either
 * interactively from a notify icon or once in background mode from the command line. Main chooses
 * the mode, and its interactive path uses a named mutex so a second instance exits at once. Menu
 * items, left clicks on the icon, a one-second schedule timer and the start and exit settings all
 * call Sync. Sync loads settings, builds a connection through GetConnection and starts a
 * FileSyncManager, whose SyncFinshed event resets the shared sync field and the icon. The static
 * Result carries the exit code, which becomes 3 whenever Sync fails.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using ElriBex.Proself.Connection;
using ElriBex.Proself.SyncTool.Settings;
using ElriBex.Proself.SyncTool.OperateManager;
using ElriBex.Proself.SyncTool.Forms;
using ElriBex.Common.Resource;
using Microsoft.Win32;
using ElriBex.Proself.Connection.Exceptions;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Drawing.Text;

namespace ElriBex.Proself.SyncTool
{
	/// <summary>
	/// Main never passes this form to Application.Run, so it serves as the owner of the tray icon,
	/// its menu and the timer rather than as a visible window.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuAbont;
		private System.Windows.Forms.MenuItem mnuOption;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuSync;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem menuItem4;
		/// <summary>
		/// Non-null while a FileSyncManager exists. Sync and the maintenance actions refuse to
		/// start while it is set, and sync_SyncFinshed sets it back to null.
		/// </summary>
		private FileSyncManager sync = null;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem mnuListSync;
		/// <summary>
		/// Cursor position recorded at mouse down and compared at mouse up, so only a press and
		/// release at the same spot counts as a click; it returns to Point.Empty between clicks.
		/// </summary>
		private Point pt = Point.Empty;
		/// <summary>
		/// ScheduleSetting entries that timer1_Tick checks every second; the list is replaced
		/// whenever settings are loaded.
		/// </summary>
		private ArrayList schedule = new ArrayList();
		/// <summary>
		/// Whole hours counted from DateTime's zero point as of the last tick; a change clears
		/// every Executed flag, so each entry can fire once per hour.
		/// </summary>
		private int hourCount = 0;
		private bool isSilentSchedule = false;
		/// <summary>
		/// Set only by the settings constructor; it makes sync_SyncFinshed end the message loop
		/// after a run.
		/// </summary>
		private bool batchMode = false;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mnuMaintenance;
		private System.Windows.Forms.MenuItem mnuLang;
		private System.Windows.Forms.MenuItem mnuReset;
		private System.Windows.Forms.MenuItem mnuDownloadAll;
		private System.Windows.Forms.MenuItem mnuUploadAll;
		private System.Windows.Forms.MenuItem mnuLangJa;
		private System.Windows.Forms.MenuItem mnuLangEn;
		private Option option = null;
		/// <summary>
		/// If an exception is thrown while showing error message, too many error messages will be shown when this program is not working properly.
		/// </summary>
		private bool showErrorMsg = false;
		/// <summary>
		/// Guards Sync against re-entry while it is still setting up. GetConnection can show modal
		/// dialogs whose message loop still delivers timer ticks and tray clicks, so a nested call
		/// returns null at once.
		/// </summary>
		private bool syncStartup = false;
		/// <summary>
		/// Settings parsed from the command line in background mode; when non-null, Sync uses them
		/// instead of loading the default settings file.
		/// </summary>
		private SettingFile clSetting = null;
		ResourceManager resources;
		/// <summary>
		/// Holds the tray images: "icon1" is shown while idle and "icon2" while a sync is starting
		/// or running.
		/// </summary>
		private ResourceManager iconResources = null;
		/// <summary>
		/// The UI thread's context, taken in Sync. FileSyncManager raises SyncFinshed on its own thread.
		/// </summary>
		private SynchronizationContext uiContext = null;
		/// <summary>
		/// Kept in a static field so the owned mutex stays referenced for the whole interactive
		/// session.
		/// </summary>
		static Mutex mutex = null;

		/// <summary>
		/// Exit code returned by Main: 0 unless a Sync failure set it to 3.
		/// </summary>
		public static int Result = 0;

		[STAThread]
		static int Main(string[] args)
		{
			// Reads the language saved by the language menu items, falling back to the default
			// language when the key or value is missing. This must run before
			// Constants.LoadResource and the form are created so that both pick up the culture.
			using (RegistryKey nkey = Registry.CurrentUser.OpenSubKey(Constants.REG_PATH))
			{
				string language = null;
				if(nkey != null)
				{
					language = (String)nkey.GetValue(Constants.LANG_REG_KEY);
				}

				Thread.CurrentThread.CurrentUICulture = language != null? new CultureInfo(language): new CultureInfo(ResourceMessage.DEFAULT_LANGUAGE);
			}

			Constants.LoadResource();

			CommandLineManager mng = new CommandLineManager(args);

			//Show help
			if (mng.Parser.HasOption("?"))
			{
				// Help output also ends the process with code 3.
				mng.ShowHelp();
				return 3;
			}
			//Background mode
			else if (mng.Parser.HasOption("B"))
			{
				// A null result from Parse means the arguments were rejected, so the process exits
				// with 3 without syncing.
				if (mng.Parse() == null)
				{
					return 3;
				}

				Form1 form = new Form1(mng.Setting);
				// Runs as a scheduled sync, so the conflict and delete actions from the
				// command-line settings apply; the N option suppresses message boxes.
				Thread thread = form.Sync(false, true, mng.Parser.HasOption("N"));

				// A live thread means the sync is still running, so a formless message loop runs
				// until sync_SyncFinshed calls Application.Exit. If Sync returned null or the
				// thread has already ended, the handler is called directly so the icon and the
				// sync field are reset without entering that loop.
				if (thread != null && thread.IsAlive)
				{
					Application.Run();
				}
				else
				{
					form.sync_SyncFinshed(form, new EventArgs());
				}

				// Disposes the icon explicitly so it does not stay in the tray after the process
				// ends.
				form.NotifyIcon.Dispose();
			}
			else
			{
				bool isNowStart = false;
				// Creates the mutex already owned; isNowStart is false when another process holds
				// the name, so this instance quits with 3.
				mutex = new Mutex(true, Constants.MUTEX_NAME, out isNowStart);

				if (isNowStart == false)
				{
					//quit
					return 3;
				}

				Form1 form = new Form1();
				// Runs with no main form until mnuExit calls Application.Exit; the constructor may
				// already have started a startup sync.
				Application.Run();
				
				//sync before exit
				SettingFile setting = new SettingFile();
				// Settings are reloaded here so that changes made in the Option window during the
				// session decide whether a final sync runs.
				if (setting.Load(SettingFile.GetDefaultSettingFilePath()) && setting.SyncOnExit)
				{
					Thread thread = form.Sync(false, false, false);

					if (thread != null && thread.IsAlive)
					{
						// The message loop has ended, so this wait polls every 100 ms and uses
						// DoEvents to keep processing messages, including the completion callback
						// posted from the sync thread.
						while(thread.IsAlive)
						{
							System.Threading.Thread.Sleep(100);
							Application.DoEvents();
						}
					}
					else
					{
						form.sync_SyncFinshed(form, new EventArgs());
					}
				}

				form.NotifyIcon.Dispose();
			}

			return Result;
		}

		/// <summary>
		/// Lets Main dispose the tray icon after the form's message loop has finished.
		/// </summary>
		public System.Windows.Forms.NotifyIcon NotifyIcon
		{
			get{return notifyIcon1;}
		}

		/// <summary>
		/// Designer-style setup in which nearly every property comes from the localized resources.
		/// The Index values 0 to 12 follow the order of the AddRange call, and the timer's 1000 ms
		/// interval sets the resolution of the schedule check.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			resources = new System.Resources.ResourceManager(typeof(Form1));
			this.button1 = new System.Windows.Forms.Button();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuSync = new System.Windows.Forms.MenuItem();
			this.mnuListSync = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuOption = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuMaintenance = new System.Windows.Forms.MenuItem();
			this.mnuReset = new System.Windows.Forms.MenuItem();
			this.mnuDownloadAll = new System.Windows.Forms.MenuItem();
			this.mnuUploadAll = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuLang = new System.Windows.Forms.MenuItem();
			this.mnuLangJa = new System.Windows.Forms.MenuItem();
			this.mnuLangEn = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbont = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.AccessibleDescription = ((string)(resources.GetObject("button1.AccessibleDescription")));
			this.button1.AccessibleName = ((string)(resources.GetObject("button1.AccessibleName")));
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("button1.Anchor")));
			this.button1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button1.BackgroundImage")));
			this.button1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("button1.Dock")));
			this.button1.Enabled = ((bool)(resources.GetObject("button1.Enabled")));
			this.button1.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("button1.FlatStyle")));
			this.button1.Font = ((System.Drawing.Font)(resources.GetObject("button1.Font")));
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button1.ImageAlign")));
			this.button1.ImageIndex = ((int)(resources.GetObject("button1.ImageIndex")));
			this.button1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("button1.ImeMode")));
			this.button1.Location = ((System.Drawing.Point)(resources.GetObject("button1.Location")));
			this.button1.Name = "button1";
			this.button1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("button1.RightToLeft")));
			this.button1.Size = ((System.Drawing.Size)(resources.GetObject("button1.Size")));
			this.button1.TabIndex = ((int)(resources.GetObject("button1.TabIndex")));
			this.button1.Text = resources.GetString("button1.Text");
			this.button1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("button1.TextAlign")));
			this.button1.Visible = ((bool)(resources.GetObject("button1.Visible")));
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = resources.GetString("notifyIcon1.Text");
			this.notifyIcon1.Visible = ((bool)(resources.GetObject("notifyIcon1.Visible")));
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
			this.notifyIcon1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseUp);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuSync,
																						 this.mnuListSync,
																						 this.menuItem2,
																						 this.mnuOption,
																						 this.menuItem4,
																						 this.mnuMaintenance,
																						 this.menuItem3,
																						 this.mnuLang,
																						 this.menuItem7,
																						 this.mnuHelp,
																						 this.mnuAbont,
																						 this.menuItem1,
																						 this.mnuExit});
			this.contextMenu1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenu1.RightToLeft")));
			// 
			// mnuSync
			// 
			this.mnuSync.Enabled = ((bool)(resources.GetObject("mnuSync.Enabled")));
			this.mnuSync.Index = 0;
			this.mnuSync.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuSync.Shortcut")));
			this.mnuSync.ShowShortcut = ((bool)(resources.GetObject("mnuSync.ShowShortcut")));
			this.mnuSync.Text = resources.GetString("mnuSync.Text");
			this.mnuSync.Visible = ((bool)(resources.GetObject("mnuSync.Visible")));
			this.mnuSync.Click += new System.EventHandler(this.mnuSync_Click);
			// 
			// mnuListSync
			// 
			this.mnuListSync.Enabled = ((bool)(resources.GetObject("mnuListSync.Enabled")));
			this.mnuListSync.Index = 1;
			this.mnuListSync.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuListSync.Shortcut")));
			this.mnuListSync.ShowShortcut = ((bool)(resources.GetObject("mnuListSync.ShowShortcut")));
			this.mnuListSync.Text = resources.GetString("mnuListSync.Text");
			this.mnuListSync.Visible = ((bool)(resources.GetObject("mnuListSync.Visible")));
			this.mnuListSync.Click += new System.EventHandler(this.mnuListSync_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled = ((bool)(resources.GetObject("menuItem2.Enabled")));
			this.menuItem2.Index = 2;
			this.menuItem2.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem2.Shortcut")));
			this.menuItem2.ShowShortcut = ((bool)(resources.GetObject("menuItem2.ShowShortcut")));
			this.menuItem2.Text = resources.GetString("menuItem2.Text");
			this.menuItem2.Visible = ((bool)(resources.GetObject("menuItem2.Visible")));
			// 
			// mnuOption
			// 
			this.mnuOption.Enabled = ((bool)(resources.GetObject("mnuOption.Enabled")));
			this.mnuOption.Index = 3;
			this.mnuOption.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuOption.Shortcut")));
			this.mnuOption.ShowShortcut = ((bool)(resources.GetObject("mnuOption.ShowShortcut")));
			this.mnuOption.Text = resources.GetString("mnuOption.Text");
			this.mnuOption.Visible = ((bool)(resources.GetObject("mnuOption.Visible")));
			this.mnuOption.Click += new System.EventHandler(this.mnuOption_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Enabled = ((bool)(resources.GetObject("menuItem4.Enabled")));
			this.menuItem4.Index = 4;
			this.menuItem4.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem4.Shortcut")));
			this.menuItem4.ShowShortcut = ((bool)(resources.GetObject("menuItem4.ShowShortcut")));
			this.menuItem4.Text = resources.GetString("menuItem4.Text");
			this.menuItem4.Visible = ((bool)(resources.GetObject("menuItem4.Visible")));
			// 
			// mnuMaintenance
			// 
			this.mnuMaintenance.Enabled = ((bool)(resources.GetObject("mnuMaintenance.Enabled")));
			this.mnuMaintenance.Index = 5;
			this.mnuMaintenance.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.mnuReset,
																							this.mnuDownloadAll,
																							this.mnuUploadAll});
			this.mnuMaintenance.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuMaintenance.Shortcut")));
			this.mnuMaintenance.ShowShortcut = ((bool)(resources.GetObject("mnuMaintenance.ShowShortcut")));
			this.mnuMaintenance.Text = resources.GetString("mnuMaintenance.Text");
			this.mnuMaintenance.Visible = ((bool)(resources.GetObject("mnuMaintenance.Visible")));
			// 
			// mnuReset
			// 
			this.mnuReset.Enabled = ((bool)(resources.GetObject("mnuReset.Enabled")));
			this.mnuReset.Index = 0;
			this.mnuReset.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuReset.Shortcut")));
			this.mnuReset.ShowShortcut = ((bool)(resources.GetObject("mnuReset.ShowShortcut")));
			this.mnuReset.Text = resources.GetString("mnuReset.Text");
			this.mnuReset.Visible = ((bool)(resources.GetObject("mnuReset.Visible")));
			this.mnuReset.Click += new System.EventHandler(this.menuReset_Click);
			// 
			// mnuDownloadAll
			// 
			this.mnuDownloadAll.Enabled = ((bool)(resources.GetObject("mnuDownloadAll.Enabled")));
			this.mnuDownloadAll.Index = 1;
			this.mnuDownloadAll.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuDownloadAll.Shortcut")));
			this.mnuDownloadAll.ShowShortcut = ((bool)(resources.GetObject("mnuDownloadAll.ShowShortcut")));
			this.mnuDownloadAll.Text = resources.GetString("mnuDownloadAll.Text");
			this.mnuDownloadAll.Visible = ((bool)(resources.GetObject("mnuDownloadAll.Visible")));
			this.mnuDownloadAll.Click += new System.EventHandler(this.menuDownloadAll_Click);
			// 
			// mnuUploadAll
			// 
			this.mnuUploadAll.Enabled = ((bool)(resources.GetObject("mnuUploadAll.Enabled")));
			this.mnuUploadAll.Index = 2;
			this.mnuUploadAll.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuUploadAll.Shortcut")));
			this.mnuUploadAll.ShowShortcut = ((bool)(resources.GetObject("mnuUploadAll.ShowShortcut")));
			this.mnuUploadAll.Text = resources.GetString("mnuUploadAll.Text");
			this.mnuUploadAll.Visible = ((bool)(resources.GetObject("mnuUploadAll.Visible")));
			this.mnuUploadAll.Click += new System.EventHandler(this.menuUploadAll_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = ((bool)(resources.GetObject("menuItem3.Enabled")));
			this.menuItem3.Index = 6;
			this.menuItem3.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem3.Shortcut")));
			this.menuItem3.ShowShortcut = ((bool)(resources.GetObject("menuItem3.ShowShortcut")));
			this.menuItem3.Text = resources.GetString("menuItem3.Text");
			this.menuItem3.Visible = ((bool)(resources.GetObject("menuItem3.Visible")));
			// 
			// mnuLang
			// 
			this.mnuLang.Enabled = ((bool)(resources.GetObject("mnuLang.Enabled")));
			this.mnuLang.Index = 7;
			this.mnuLang.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.mnuLangJa,
																					this.mnuLangEn});
			this.mnuLang.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuLang.Shortcut")));
			this.mnuLang.ShowShortcut = ((bool)(resources.GetObject("mnuLang.ShowShortcut")));
			this.mnuLang.Text = resources.GetString("mnuLang.Text");
			this.mnuLang.Visible = ((bool)(resources.GetObject("mnuLang.Visible")));
			// 
			// mnuLangJa
			// 
			this.mnuLangJa.Enabled = ((bool)(resources.GetObject("mnuLangJa.Enabled")));
			this.mnuLangJa.Index = 0;
			this.mnuLangJa.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuLangJa.Shortcut")));
			this.mnuLangJa.ShowShortcut = ((bool)(resources.GetObject("mnuLangJa.ShowShortcut")));
			this.mnuLangJa.Text = resources.GetString("mnuLangJa.Text");
			this.mnuLangJa.Visible = ((bool)(resources.GetObject("mnuLangJa.Visible")));
			this.mnuLangJa.Click += new System.EventHandler(this.menuLangJa_Click);
			// 
			// mnuLangEn
			// 
			this.mnuLangEn.Enabled = ((bool)(resources.GetObject("mnuLangEn.Enabled")));
			this.mnuLangEn.Index = 1;
			this.mnuLangEn.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuLangEn.Shortcut")));
			this.mnuLangEn.ShowShortcut = ((bool)(resources.GetObject("mnuLangEn.ShowShortcut")));
			this.mnuLangEn.Text = resources.GetString("mnuLangEn.Text");
			this.mnuLangEn.Visible = ((bool)(resources.GetObject("mnuLangEn.Visible")));
			this.mnuLangEn.Click += new System.EventHandler(this.menuLangEn_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Enabled = ((bool)(resources.GetObject("menuItem7.Enabled")));
			this.menuItem7.Index = 8;
			this.menuItem7.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem7.Shortcut")));
			this.menuItem7.ShowShortcut = ((bool)(resources.GetObject("menuItem7.ShowShortcut")));
			this.menuItem7.Text = resources.GetString("menuItem7.Text");
			this.menuItem7.Visible = ((bool)(resources.GetObject("menuItem7.Visible")));
			// 
			// mnuHelp
			// 
			this.mnuHelp.Enabled = ((bool)(resources.GetObject("mnuHelp.Enabled")));
			this.mnuHelp.Index = 9;
			this.mnuHelp.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuHelp.Shortcut")));
			this.mnuHelp.ShowShortcut = ((bool)(resources.GetObject("mnuHelp.ShowShortcut")));
			this.mnuHelp.Text = resources.GetString("mnuHelp.Text");
			this.mnuHelp.Visible = ((bool)(resources.GetObject("mnuHelp.Visible")));
			this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
			// 
			// mnuAbont
			// 
			this.mnuAbont.Enabled = ((bool)(resources.GetObject("mnuAbont.Enabled")));
			this.mnuAbont.Index = 10;
			this.mnuAbont.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuAbont.Shortcut")));
			this.mnuAbont.ShowShortcut = ((bool)(resources.GetObject("mnuAbont.ShowShortcut")));
			this.mnuAbont.Text = resources.GetString("mnuAbont.Text");
			this.mnuAbont.Visible = ((bool)(resources.GetObject("mnuAbont.Visible")));
			this.mnuAbont.Click += new System.EventHandler(this.mnuAbont_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled = ((bool)(resources.GetObject("menuItem1.Enabled")));
			this.menuItem1.Index = 11;
			this.menuItem1.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem1.Shortcut")));
			this.menuItem1.ShowShortcut = ((bool)(resources.GetObject("menuItem1.ShowShortcut")));
			this.menuItem1.Text = resources.GetString("menuItem1.Text");
			this.menuItem1.Visible = ((bool)(resources.GetObject("menuItem1.Visible")));
			// 
			// mnuExit
			// 
			this.mnuExit.Enabled = ((bool)(resources.GetObject("mnuExit.Enabled")));
			this.mnuExit.Index = 12;
			this.mnuExit.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuExit.Shortcut")));
			this.mnuExit.ShowShortcut = ((bool)(resources.GetObject("mnuExit.ShowShortcut")));
			this.mnuExit.Text = resources.GetString("mnuExit.Text");
			this.mnuExit.Visible = ((bool)(resources.GetObject("mnuExit.Visible")));
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.button1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "Form1";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Interactive constructor. If the default settings file fails to load, the schedule stays
		/// empty and no startup sync runs. The timer starts only after that load.
		/// </summary>
		public Form1()
		{
			InitializeComponent();

			// Tray icons come from a separate embedded resource set rather than from the form's
			// own resources.
			iconResources = new System.Resources.ResourceManager("ElriBex.Proself.SyncTool.SyncTool", this.GetType().Assembly);
			notifyIcon1.Icon = (Icon)(iconResources.GetObject("icon1"));

			//Laod setting file
			SettingFile setting = new SettingFile();

			//If setting file exists, sync on start up
			if(setting.Load(SettingFile.GetDefaultSettingFilePath()))
			{
				schedule = setting.Schedule;
				isSilentSchedule = setting.SilentMode;

				if(setting.SyncOnStart)
				{
					// The returned thread is ignored here; completion is handled through the
					// SyncFinshed event.
					Sync(false, false, false);
				}
			}

			timer1.Enabled = true;

			// A Japanese UI culture checks the Japanese item, and any other culture checks
			// English.
			if(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ja")
			{
				mnuLangJa.Checked = true;
			}
			else
			{
				mnuLangEn.Checked = true;
			}
		}

		/// <summary>
		/// Background-mode constructor: it loads no settings file, runs no startup sync and leaves
		/// the timer stopped.
		/// </summary>
		public Form1(SettingFile setting)
		{
			InitializeComponent();

			batchMode = true;
			clSetting = setting;

			iconResources = new System.Resources.ResourceManager("ElriBex.Proself.SyncTool.SyncTool", this.GetType().Assembly);
			notifyIcon1.Icon = (Icon)(iconResources.GetObject("icon1"));
			
			schedule = setting.Schedule;
			isSilentSchedule = setting.SilentMode;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds a connection, through the proxy if one is configured, then probes the server in a
		/// loop. A 401 or 407 opens a DAVAuth dialog for server or proxy credentials, and the loop
		/// retries with those credentials added again. Cancel in either dialog returns null. Any
		/// other exception propagates to the caller.
		/// </summary>
		private WebDAVConnection GetConnection(SettingFile setting)
		{
			WebDAVConnection conn = null;
			bool useProxyAuth = false;
			bool useAuth = false;
			bool showDAVAuth = false;
			bool showProxyAuth = false;
			AuthInfomation dav_auth = new AuthInfomation();
			AuthInfomation proxy_auth = new AuthInfomation();

			if(setting.UseProxy)
			{
				conn = new WebDAVConnection(setting.Policy, setting.LogManager, setting.Proxy);
			}
			else
			{
				conn = new WebDAVConnection(setting.Policy, setting.LogManager);
			}

			if(setting.IsAuthentication)
			{
				useAuth = true;
				dav_auth = setting.AuthInfo;
			}

			if(setting.UseProxyAuth)
			{
				useProxyAuth = true;
				proxy_auth = setting.ProxyAuth;
			}

			while(true)
			{
				try
				{
					if(useAuth)
					{
						conn.AddCredential(dav_auth);
					}

					if(useProxyAuth)
					{
						conn.AddProxyCredential(proxy_auth);
					}

					// Only the exceptions from this probe steer the loop; its return value is not
					// used.
					conn.IsDAVServer(setting.ServerPath);
				}
				//If NTLM auth is required, we can get here...
				catch(UnauthorizedException)
				{
					// The second argument is false on the first prompt and true on every later
					// prompt for the same kind of credentials.
					DAVAuth davdlg = new DAVAuth(dav_auth, showDAVAuth, false);
					if(davdlg.ShowDialog() == DialogResult.Cancel)
					{
						return null;
					}
					
					useAuth = true;
					showDAVAuth = true;
					continue;
				}
				catch(ProxyAuthenticationRequiredException)
				{
					DAVAuth davdlg = new DAVAuth(proxy_auth, showProxyAuth, true);
					if(davdlg.ShowDialog() == DialogResult.Cancel)
					{
						return null;
					}

					useProxyAuth = true;
					showProxyAuth = true;
					continue;
				}

				break;
			}

			return conn;
		}

		/// <summary>
		/// Returns the running sync thread, or null after a failure, a list-up or a re-entrant
		/// call. isScheduled selects the constructor that takes the conflict and delete actions,
		/// and isSilent suppresses message boxes.
		/// </summary>
		private Thread Sync(bool isOnlyListup, bool isScheduled, bool isSilent)
		{
			if(syncStartup)
			{
				return null;
			}

			try
			{
				syncStartup = true;

				//Setting
				SettingFile setting = new SettingFile();

				//Double startup
				if(sync != null)
				{
					if(!showErrorMsg && !isSilent)
					{
						showErrorMsg = true;
						MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 1), ResourceMessage.GetMessage(typeof(Form1), 2), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						showErrorMsg = false;
					}

					Result = 3;
					return null;
				}

				if(clSetting == null)
				{
					setting.Load(SettingFile.GetDefaultSettingFilePath());
				}
				else
				{
					setting = clSetting;
				}
			
				//Check setting
				if(setting.LocalPath == "" || setting.ServerPath == "")
				{
					if(!showErrorMsg && !isSilent)
					{
						showErrorMsg = true;
						MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 3), ResourceMessage.GetMessage(typeof(Form1), 4), MessageBoxButtons.OK, MessageBoxIcon.Error);
						showErrorMsg = false;
					}

					Result = 3;
					return null;
				}

				//Connect to server
				WebDAVConnection conn = GetConnection(setting);

				// Null here means the user cancelled a credentials dialog, so the call fails
				// quietly.
				if(conn == null)
				{
					Result = 3;
					return null;
				}

				//change status icon
				notifyIcon1.Icon = (Icon)(iconResources.GetObject("icon2"));

				if(isScheduled)
				{
					sync = new FileSyncManager(setting.LocalPath + "\\", setting.ServerPath + "/", setting.ServerRoot, setting.SyncInfo, conn, isSilent, setting.BackupMode, setting.RemoveMode, setting.ActionConfrict, setting.ActionServerDelete, setting.ActionLocalDelete);
				}
				else
				{
					sync = new FileSyncManager(setting.LocalPath + "\\", setting.ServerPath + "/", setting.ServerRoot, setting.SyncInfo, conn, isSilent, setting.BackupMode, setting.RemoveMode);
				}
				//Set event handler
				uiContext = SynchronizationContext.Current;
				sync.SyncFinshed += new EventHandler(sync_SyncFinshed);
				sync.ListupFinshed += new EventHandler(sync_ListupFinshed);

				//Sync
				syncStartup = false;

				//List up
				if(isOnlyListup)
				{
					ListUp(sync, isSilent);

					return null;
				}

				return sync.Start();
			}
			catch(Exception ex)
			{
				if(!showErrorMsg && !isSilent)
				{
					showErrorMsg = true;
					MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(Form1), 7), ex.Message), ResourceMessage.GetMessage(typeof(Form1), 8), MessageBoxButtons.OK, MessageBoxIcon.Error);
					showErrorMsg = false;
				}

				Result = 3;
				return null;
			}
			finally
			{
				syncStartup = false;
			}
		}

		/// <summary>
		/// Runs a list-only pass on its own thread and polls it every 100 ms, using DoEvents so the
		/// tray stays responsive. Null ModifiedItems ends quietly, an empty list shows an
		/// information box, and otherwise the SyncList window opens with the same manager.
		/// </summary>
		private void ListUp(FileSyncManager sync, bool isSilent)
		{
			//Synchronize
			Thread sync_thread = sync.Sync(true);
			
			while(sync_thread.IsAlive)
			{
				System.Threading.Thread.Sleep(100);
				Application.DoEvents();
			}
			
			//Stop if no result.
			if(sync.ModifiedItems == null)
			{
				return;
			}

			if(sync.ModifiedItems.Count == 0)
			{
				if(!showErrorMsg && !isSilent)
				{
					showErrorMsg = true;
					MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 5), ResourceMessage.GetMessage(typeof(Form1), 6), MessageBoxButtons.OK, MessageBoxIcon.Information);
					showErrorMsg = false;
				}

				return;
			}

			SyncList lst = new SyncList(sync);
			lst.Show();
		}

		/// <summary>
		/// Reloads the resources after a culture change and reassigns only the texts of the named
		/// menu items; separator items are left unchanged.
		/// </summary>
		private void UpdateResource()
		{
			Constants.LoadResource();
			resources = new System.Resources.ResourceManager(typeof(Form1));

			mnuSync.Text = resources.GetString("mnuSync.Text");
			mnuListSync.Text = resources.GetString("mnuListSync.Text");
			mnuOption.Text = resources.GetString("mnuOption.Text");
			mnuMaintenance.Text = resources.GetString("mnuMaintenance.Text");
			
			mnuReset.Text = resources.GetString("mnuReset.Text");
			mnuDownloadAll.Text = resources.GetString("mnuDownloadAll.Text");
			mnuUploadAll.Text = resources.GetString("mnuUploadAll.Text");
			mnuReset.Checked = true;
			mnuDownloadAll.Checked = true;
			mnuUploadAll.Checked = true;
			mnuReset.Checked = false;
			mnuDownloadAll.Checked = false;
			mnuUploadAll.Checked = false;
			
			mnuLang.Text = resources.GetString("mnuLang.Text");
			mnuHelp.Text = resources.GetString("mnuHelp.Text");
			mnuAbont.Text = resources.GetString("mnuAbont.Text");
			mnuExit.Text = resources.GetString("mnuExit.Text");

		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			

		}

		private void mnuHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Opens the help file next to the executable with its associated program; any
				// failure shows a message instead.
				Process.Start(Path.GetDirectoryName(Application.ExecutablePath) + "\\" + Constants.HELP_FILE);
			}
			catch(Exception)
			{
				MessageBox.Show(this, ResourceMessage.GetMessage(typeof(Form1), 17), ResourceMessage.GetMessage(typeof(Form1), 18));
			}
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Ends Application.Run in Main, which then runs the sync on exit if that setting is
			// enabled.
			Application.Exit();
		}

		private void mnuAbont_Click(object sender, System.EventArgs e)
		{
			About frm = new About();
			frm.Show();
		}

		private void mnuSync_Click(object sender, System.EventArgs e)
		{
			Sync(false, false, false);
		}

		private void mnuOption_Click(object sender, System.EventArgs e)
		{

			// Options cannot be opened while a sync thread is alive, and the option field allows
			// only one Option window at a time until option_Closed clears it.
			if(sync != null && sync.Thread.IsAlive)
			{
				MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 9), ResourceMessage.GetMessage(typeof(Form1), 10), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if(option != null)
			{
				return;
			}

			option = new Option();
			option.Closed += new EventHandler(option_Closed);
			option.Show();
		}

		private void notifyIcon1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			pt.X = e.X;
			pt.Y = e.Y;
		}

		private void notifyIcon1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//When left button was clicked, sync
			if(pt.X == e.X && pt.Y == e.Y && e.Button == MouseButtons.Left)
			{
				//Execute synchronization
				Sync(false, false, false);
			}
			
			//Point data is useless at this point
			pt = Point.Empty;
		}

		/// <summary>
		/// When called off the UI thread, it posts itself to the captured context and returns, so
		/// it runs again on the UI thread. When called directly, uiContext may be null and the
		/// reset runs on the current thread.
		/// </summary>
		private void sync_SyncFinshed(object sender, EventArgs e)
		{
			// The icon and Application.Exit belong to the UI thread: under Mono, an icon set from
			// the sync thread races the tray window's painting and can crash the program.
			if(uiContext != null && SynchronizationContext.Current != uiContext)
			{
				uiContext.Post(delegate { sync_SyncFinshed(sender, e); }, null);
				return;
			}
			notifyIcon1.Icon = (Icon)(iconResources.GetObject("icon1"));
			sync = null;


			if(batchMode)
			{
				Application.Exit();
			}
		}

		private void mnuListSync_Click(object sender, System.EventArgs e)
		{
			Sync(true, false, false);
		}

		private void sync_ListupFinshed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The check runs every second, while Minute stays equal for 60 ticks. For example, an
		/// entry with Allday, Hour -1 and Minute 30 fires at 10:30:00, and its Executed flag makes
		/// it skip 10:30:01 to 10:30:59. At 11:00 the hour count changes, the flags clear, and it
		/// fires again at 11:30. A run that Sync rejects is still marked executed, so it is not
		/// retried within that hour.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			DateTime dt = DateTime.Now;
			int hour = (int)(dt.Ticks / TimeSpan.TicksPerHour);

			//Initialize schedule setting.
			if(hourCount != hour)
			{
				hourCount = hour;
				
				foreach(ScheduleSetting set in schedule)
				{
					set.Executed = false;
				}
			}

			//Check schedule
			foreach(ScheduleSetting set in schedule)
			{
				//Check day
				if(set.Executed)
				{
					continue;
				}

				if(set.Week != Week.Allday)
				{
					// Compares the enum values as integers, so the Week values must follow
					// DayOfWeek's numbering, with Sunday as 0.
					if((int)set.Week != (int)dt.DayOfWeek)
					{
						continue;
					}
				}

				// An Hour of -1 matches every hour.
				if(set.Hour != -1)
				{
					if(set.Hour != dt.Hour)
					{
						continue;
					}
				}

				//Check time
				if(set.Minute != dt.Minute)
				{
					continue;
				}

				set.Executed = true;
				Sync(false, true, isSilentSchedule);
			}
		}

		/// <summary>
		/// Reloads the schedule after the Option window closes. If loading fails, the previous
		/// schedule and silent flag stay in effect.
		/// </summary>
		private void option_Closed(object sender, EventArgs e)
		{
			//Load setting file
			SettingFile setting = new SettingFile();

			if(setting.Load(SettingFile.GetDefaultSettingFilePath()))
			{
				schedule = setting.Schedule;
				isSilentSchedule = setting.SilentMode;
			}

			timer1.Enabled = true;
			option = null;
		}

		private void menuReset_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 11), ResourceMessage.GetMessage(typeof(Form1), 12), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
			{
				try
				{
					// Deleting the sync information file makes the next sync treat every file as
					// unknown; any error is ignored.
					File.Delete(SettingFile.GetDefaultSyncInfoFilePath());
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// After confirmation, the local folder is emptied and a normal sync then repopulates it
		/// from the server. No run may be active, and the sync information file must be deleted
		/// first, before anything local is touched.
		/// </summary>
		private void menuDownloadAll_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 13), ResourceMessage.GetMessage(typeof(Form1), 14), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
			{
				//Load soft's setting
				SettingFile setting = new SettingFile();
				
				if(setting.Load(SettingFile.GetDefaultSettingFilePath()))
				{
					//Not beneath a running synchronization
					if(sync != null)
					{
						MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 1), ResourceMessage.GetMessage(typeof(Form1), 2), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					//Remove sync information file; if it stays, nothing is removed
					try
					{
						File.Delete(SettingFile.GetDefaultSyncInfoFilePath());
					}
					catch(Exception ex)
					{
						MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(Form1), 7), ex.Message), ResourceMessage.GetMessage(typeof(Form1), 8), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					//Remove all files from local
					string[] files = Directory.GetFiles(setting.LocalPath);
					foreach(string file in files)
					{
						File.Delete(file);
					}

					string[] dirs = Directory.GetDirectories(setting.LocalPath);
					foreach(string dir in dirs)
					{
						Directory.Delete(dir, true);
					}

					//Synchronize
					Sync(false, false, false);
				}
			}
		}

		/// <summary>
		/// After confirmation, it connects first, which may prompt for credentials, and then checks
		/// that no run is active. It deletes the sync information, removes every server entry
		/// listed under ServerPath, and runs a sync to upload the local copy.
		/// </summary>
		private void menuUploadAll_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 15), ResourceMessage.GetMessage(typeof(Form1), 16), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
			{
				//Load soft's setting
				SettingFile setting = new SettingFile();

				if(setting.Load(SettingFile.GetDefaultSettingFilePath()))
				{
					//Make connection
					WebDAVConnection conn = GetConnection(setting);

					if(conn == null)
					{
						return;
					}

					//Not beneath a running synchronization
					if(sync != null)
					{
						MessageBox.Show(ResourceMessage.GetMessage(typeof(Form1), 1), ResourceMessage.GetMessage(typeof(Form1), 2), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					//Remove sync information file; if it stays, nothing is removed
					try
					{
						File.Delete(SettingFile.GetDefaultSyncInfoFilePath());
					}
					catch(Exception ex)
					{
						MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(Form1), 7), ex.Message), ResourceMessage.GetMessage(typeof(Form1), 8), MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					//Remove server data
					Hashtable lst = conn.GetFileList(setting.ServerPath, setting.ServerRoot);
					foreach(String uri in lst.Keys)
					{
						// Keys from GetFileList are joined to ServerRoot after its trailing slash
						// is removed.
						conn.FileRemove(WebDAVConnection.RemoveLastSlash(setting.ServerRoot) + uri);
					}

					//Synchronize
					Sync(false, false, false);
				}
			}
		}

		private void menuLangJa_Click(object sender, System.EventArgs e)
		{
			mnuLangEn.Checked = false;
			mnuLangJa.Checked = true;

			// Saves the choice where Main reads it at the next start; the culture change below
			// applies to the running menu immediately.
			using (RegistryKey nkey = Registry.CurrentUser.CreateSubKey(Constants.REG_PATH))
			{
				nkey.SetValue(Constants.LANG_REG_KEY, "ja");
			}

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
			UpdateResource();
		}

		private void menuLangEn_Click(object sender, System.EventArgs e)
		{
			mnuLangEn.Checked = true;
			mnuLangJa.Checked = false;

			using (RegistryKey nkey = Registry.CurrentUser.CreateSubKey(Constants.REG_PATH))
			{
				// Same flow as the Japanese item, storing "en" instead.
				nkey.SetValue(Constants.LANG_REG_KEY, "en");
			}

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
			UpdateResource();
		}
	}
}
