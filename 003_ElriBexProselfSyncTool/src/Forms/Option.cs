/*
 * Windows Forms options dialog that loads a setting file into its controls, validates the edited
 * values and writes them back. The constructor fills the controls from the default setting file,
 * and the Load helpers set the proxy, schedule and log parts. The OK handler runs the Save helpers
 * in a fixed order, each copying control values into the shared setting object. It then asks
 * GetServerRoot for a server root and saves the file only when one comes back. The schedule
 * buttons keep the list box sorted, and the check box handlers enable or disable the controls that
 * depend on them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// Option の概要の説明です。
	/// </summary>
	public partial class Option : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shared by every Load and Save helper: controls are read from it at start and written
		/// into it before Save is called.
		/// </summary>
		Settings.SettingFile setting = new Settings.SettingFile();
		/// <summary>
		/// Path of the setting file; used both for loading in the constructor and for saving in
		/// button1_Click.
		/// </summary>
		string settingfile = "";
		/// <summary>
		/// Local and server paths as loaded; button1_Click compares the new paths against these to
		/// detect a change of sync folders.
		/// </summary>
		string prevL="";
		string prevS="";

		public Option()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// The path must be set before Load below, which reads from it.
			settingfile = Settings.SettingFile.GetDefaultSettingFilePath();


			this.setting.Load(this.settingfile);
			this.textBox1.Text = setting.LocalPath;
			this.textBox2.Text = setting.ServerPath;

			// When sign-in is off, the account fields are cleared rather than filled from
			// AuthInfo.
			if(!setting.IsAuthentication)
			{
				this.textBox3.Text = "";
				this.textBox4.Text = "";
				this.checkBox2.Checked = false;
			}
			else
			{
				this.textBox3.Text = setting.AuthInfo.UsrAcc;
				this.textBox4.Text = setting.AuthInfo.Password;
				this.checkBox2.Checked = true;
			}
			// Set here directly so the account boxes match the check box state from the start.
			this.textBox3.Enabled = this.checkBox2.Checked;
			this.textBox4.Enabled = this.checkBox2.Checked;

			// A certificate counts as set only when CERFile is non-null and non-empty; otherwise
			// the browse button is disabled.
			if(setting.CERFile!=null&& setting.CERFile!="")
			{
				this.checkBox1.Checked = true;
				this.button5.Enabled = true;
				this.textBox5.Text = setting.CERFile;
			}
			else
			{
				this.textBox5.Text = "";
				this.button5.Enabled = false;
				this.checkBox1.Checked = false;
			}

			// Taken after Load, so an empty prevL means no local path was stored yet, and
			// button1_Click then skips the path-change prompt.
			prevL = setting.LocalPath;
			prevS = setting.ServerPath;


			this.checkBox4.Checked = setting.SyncOnStart;
			this.checkBox6.Checked = setting.SyncOnExit;

			LoadProxySetting();
			LoadScheduleSetting();
			LoadLogSetting();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer components; base.Dispose runs in both
			// cases.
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
		/// Returns false after showing an error for the first invalid field; the setting object
		/// changes only after every check has passed. Message ids come in text and caption pairs,
		/// such as 1 and 2.
		/// </summary>
		private bool SaveConnectionSetting()
		{
			if(textBox1.Text == "" )
			{
				MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),1),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),2),MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			if(this.textBox2.Text=="")
			{
				MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),3),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),4),MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			if(this.textBox2.Text.StartsWith("https")==false && this.textBox2.Text.StartsWith("http")==false)
			{
				MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),5),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),6),MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			if(!this.checkBox2.Checked)
			{
				// Schedules exist while sign-in is off. Cancel aborts the save; OK turns sign-in
				// back on, and the account is then checked below like a sign-in set by hand.
				if(this.listBox1.Items.Count>0)
				{
					DialogResult res = MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),9),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),10),MessageBoxButtons.OKCancel,MessageBoxIcon.Warning);
					if(res == DialogResult.Cancel){return false;}
					this.checkBox2.Checked = true;
				}
			}
			if(this.checkBox2.Checked)
			{
				// Only the account name is required; an empty password is accepted.
				if(this.textBox3.Text=="")
				{
					MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),7),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),8),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
			}

			if(checkBox1.Checked)
			{
				if(this.textBox5.Text=="")
				{
					MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),11),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),12),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
			}

			this.setting.LocalPath = textBox1.Text;
			this.setting.ServerPath = textBox2.Text;

			if(this.checkBox2.Checked)
			{
				this.setting.AuthInfo.UsrAcc = textBox3.Text;
				this.setting.AuthInfo.Password = textBox4.Text;
			}
			else
			{
				this.setting.AuthInfo.UsrAcc = "";
				this.setting.AuthInfo.Password = "";
			}
			// Taken after the schedule prompt above, which may have turned the check box on.
			this.setting.IsAuthentication = this.checkBox2.Checked;
			if(checkBox1.Checked)
			{
				this.setting.CERFile = textBox5.Text;
			}
			else
			{
				this.setting.CERFile = "";
			}

			return true;
		}

		/// <summary>
		/// Calls the CheckedChanged handlers directly because setting Checked to its current value
		/// raises no event, and the group boxes must still match.
		/// </summary>
		private void LoadProxySetting()
		{
			this.checkBox7.Checked = this.setting.UseProxy;
			checkBox7_CheckedChanged(this,new System.EventArgs());
			this.checkBox8.Checked = this.setting.UseProxyAuth;
			checkBox8_CheckedChanged(this,new System.EventArgs());
				
			string surl = this.setting.ProxyAddress.Replace("/","");
			string[] sparams = surl.Split(':');
			if(sparams.Length == 3)
			{
				textBox6.Text = sparams[1];
				textBox7.Text = sparams[2];
			}
			textBox8.Text = this.setting.ProxyAuth.UsrAcc;
			textBox9.Text = this.setting.ProxyAuth.Password;
		}

		/// <summary>
		/// Host and port are checked only when the proxy is on; when it is off, the address is
		/// stored as null.
		/// </summary>
		private bool SaveProxySetting()
		{
			if( checkBox7.Checked )
			{
				if( textBox6.Text == "" )
				{
					MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),20),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),21),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
				try
				{
					// Non-numeric text makes Convert throw, and out-of-range numbers throw
					// FormatException on purpose, so both reach the same message. Ports 1 through
					// 65534 are accepted.
					int iport = System.Convert.ToInt32( textBox7.Text );
					if( iport < 1 || iport > 65534 )
					{
						throw new FormatException();
					}
				}
				catch(Exception)
				{
					MessageBox.Show(this,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),18),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),19),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return false;
				}
			}

			this.setting.UseProxy = checkBox7.Checked;
			this.setting.UseProxyAuth = checkBox8.Checked;
			if(checkBox7.Checked)
			{
				if (textBox6.Text.StartsWith("https") == false && textBox2.Text.ToLower().StartsWith("https"))
				{
					this.setting.ProxyAddress = "https://" + this.textBox6.Text + ":" + this.textBox7.Text;
				}
				else
				{
					this.setting.ProxyAddress = this.textBox6.Text + ":" + this.textBox7.Text;
				}
				this.setting.ProxyAddress = this.textBox6.Text + ":" + this.textBox7.Text;
			}
			else
			{
				this.setting.ProxyAddress = null;
			}

			// Proxy credentials are cleared whenever proxy sign-in is off, so stale values are not
			// kept.
			if(this.setting.UseProxyAuth)
			{
				this.setting.ProxyAuth.UsrAcc = this.textBox8.Text;
				this.setting.ProxyAuth.Password = this.textBox9.Text;
			}
			else
			{
				this.setting.ProxyAuth.UsrAcc = "";
				this.setting.ProxyAuth.Password = "";
			}
			
			return true;
		}

		private void LoadLogSetting()
		{
			this.textBoxLogpath.Text = setting.LogManager.LogPath;
			this.checkBox5.Checked = setting.LogManager.FileOption;
			// The browse button is only disabled here, never enabled, so when file output is on it
			// keeps its designer state.
			if(!this.checkBox5.Checked)
			{
				this.ButtonLogoutputRef.Enabled = false;
			}
			// SaveLogSetting reads the log path from this dialog, so it must start with the stored
			// path.
			this.saveFileDialog1.FileName= setting.LogManager.LogPath;
		}

		private bool SaveLogSetting()
		{
			setting.LogManager.FileOption = this.checkBox5.Checked;
			// The path comes from the dialog's FileName, not from textBoxLogpath.
			// ButtonLogoutputRef_Click keeps the two equal whenever the user picks a file.
			setting.LogManager.LogPath = this.saveFileDialog1.FileName;
			return true;
		}

		private void LoadScheduleSetting()
		{
			// Sorted before display so the list starts in the same order the add and edit handlers
			// keep.
			setting.Schedule.Sort();
			foreach(Settings.ScheduleSetting s in setting.Schedule)
			{
				this.listBox1.Items.Add(s);
			}

			// A value that matches no case leaves the three buttons in their designer state.
			switch(setting.ActionServerDelete)
			{
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Delete:
					this.radioButton1.Checked = true;
					this.radioButton2.Checked = false;
					this.radioButton3.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Upload:
					this.radioButton1.Checked = false;
					this.radioButton2.Checked = true;
					this.radioButton3.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform:
					this.radioButton1.Checked = false;
					this.radioButton2.Checked = false;
					this.radioButton3.Checked = true;
					break;
			}
			switch(setting.ActionLocalDelete)
			{
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Delete:
					this.radioButton4.Checked = true;
					this.radioButton5.Checked = false;
					this.radioButton6.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Download:
					this.radioButton4.Checked = false;
					this.radioButton5.Checked = true;
					this.radioButton6.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform:
					this.radioButton4.Checked = false;
					this.radioButton5.Checked = false;
					this.radioButton6.Checked = true;
					break;
			}
			switch(setting.ActionConfrict)
			{
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Upload:
					this.radioButton7.Checked = true;
					this.radioButton8.Checked = false;
					this.radioButton9.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Download:
					this.radioButton7.Checked = false;
					this.radioButton8.Checked = true;
					this.radioButton9.Checked = false;
					break;
				case ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform:
					this.radioButton7.Checked = false;
					this.radioButton8.Checked = false;
					this.radioButton9.Checked = true;
					break;

			}
			this.checkBox3.Checked = setting.SilentMode;
		}

		private bool SaveScheduleSetting()
		{
			// The stored schedule list is rebuilt from the list box, so removals in the dialog are
			// saved too.
			setting.Schedule.Clear();
			foreach(Settings.ScheduleSetting s in this.listBox1.Items)
			{
				setting.Schedule.Add(s);
			}

			// Conform is the fallback when neither of the first two buttons is checked; the other
			// two groups below work the same way.
			if(radioButton1.Checked)
			{
				setting.ActionServerDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Delete;
			}
			else if(radioButton2.Checked)
			{
				setting.ActionServerDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Upload;
			}
			else
			{
				setting.ActionServerDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform;
			}

			if(this.radioButton4.Checked)
			{
				setting.ActionLocalDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Delete;
			}
			else if(radioButton5.Checked)
			{
				setting.ActionLocalDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Download;
			}
			else
			{
				setting.ActionLocalDelete = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform;
			}

			if(this.radioButton7.Checked)
			{
				setting.ActionConfrict = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Upload;
			}
			else if(radioButton8.Checked)
			{
				setting.ActionConfrict = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Download;
			}
			else
			{
				setting.ActionConfrict = ElriBex.Proself.SyncTool.OperateManager.FileOperate.Conform;
			}

			setting.SilentMode = this.checkBox3.Checked;

			return true;
		}

		/// <summary>
		/// Saves and closes the dialog. Proxy and connection values are validated and copied first,
		/// and any failure leaves the dialog open.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if(!SaveProxySetting())return;
			if(!SaveConnectionSetting())return;

			bool isdel = false;
			//if local or server path changed.
			if(prevL != "")
			{
				if(setting.LocalPath != prevL || setting.ServerPath != prevS)
				{
					DialogResult res = MessageBox.Show(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),13),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),14),MessageBoxButtons.OKCancel,MessageBoxIcon.Information);
					if(res == DialogResult.Cancel){return;}
					isdel=true;
				}
			}

			SaveLogSetting();
			SaveScheduleSetting();

			this.setting.SyncOnStart = this.checkBox4.Checked;
			this.setting.SyncOnExit = this.checkBox6.Checked;
			
			// GetServerRoot runs after all values are copied. If it returns null or empty, nothing
			// is written to disk and the dialog stays open.
			setting.ServerRoot = setting.GetServerRoot();
			if(setting.ServerRoot == null || setting.ServerRoot == "")
			{
				return;
			}

			// The sync info file of the old folders is deleted before the settings are written.
			// When it cannot be deleted, or the save fails, the dialog stays open.
			string syncinfo = Settings.SettingFile.GetDefaultSyncInfoFilePath();
			try
			{
				if(isdel) System.IO.File.Delete(syncinfo);
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,String.Format(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),59),ex.Message),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),14),MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}

			// The dialog closes only when Save reports success.
			if(!setting.Save(settingfile))return;
			this.Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath = this.textBox1.Text;
			folderBrowserDialog1.ShowNewFolderButton = true;
			folderBrowserDialog1.Description = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),15);
			DialogResult res = this.folderBrowserDialog1.ShowDialog(this);
			if(res==DialogResult.OK)
			{
				this.textBox1.Text = folderBrowserDialog1.SelectedPath;
			}
		}

		/// <summary>
		/// Runs the same validation as OK and resolves the server root, showing a confirmation when
		/// one is found. It writes nothing to the setting file.
		/// </summary>
		private void button4_Click(object sender, System.EventArgs e)
		{
			if(!SaveProxySetting())return;
			if(!SaveConnectionSetting())return;

			setting.ServerRoot = setting.GetServerRoot();
			if(setting.ServerRoot != null && setting.ServerRoot != "")
			{
				MessageBox.Show(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),16),ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option),17),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}

		}

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			this.button5.Enabled = this.checkBox1.Checked;
		}

		/// <summary>
		/// The chosen certificate path is copied to textBox5 only when the user confirms the
		/// dialog.
		/// </summary>
		private void button5_Click(object sender, System.EventArgs e)
		{
			this.openFileDialog1.FileName = this.textBox5.Text;
			if(DialogResult.OK == this.openFileDialog1.ShowDialog())
			{
				this.textBox5.Text = this.openFileDialog1.FileName;
			}
		}

		private void ButtonLogoutputRef_Click(object sender, System.EventArgs e)
		{
			this.saveFileDialog1.FileName = this.textBoxLogpath.Text;
			if(DialogResult.OK == this.saveFileDialog1.ShowDialog())
			{
				this.textBoxLogpath.Text = this.saveFileDialog1.FileName;
			}
		}

		private void checkBox5_CheckedChanged(object sender, System.EventArgs e)
		{
			this.ButtonLogoutputRef.Enabled = this.checkBox5.Checked;
		}

		private void checkBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			this.textBox3.Enabled = this.checkBox2.Checked;
			this.textBox4.Enabled = this.checkBox2.Checked;
		}

		private void button6_Click(object sender, System.EventArgs e)
		{
			// The new entry and the current items are both passed to ScheduleEdit.
			ScheduleEdit se = new ScheduleEdit(new Settings.ScheduleSetting(),this.listBox1.Items);
			if(DialogResult.OK == se.ShowDialog(this))
			{
				// After OK, the new entry goes into slot 0 and the existing items are copied in
				// from slot 1. The array is then sorted and put back, so the list stays ordered.
				Settings.ScheduleSetting[] ss = new Settings.ScheduleSetting[this.listBox1.Items.Count + 1];
				ss[0] = se.ScheduleSetting;
				this.listBox1.Items.CopyTo(ss,1);
				// Array.Sort needs ScheduleSetting to be comparable; otherwise it throws
				// InvalidOperationException.
				Array.Sort(ss);
				this.listBox1.Items.Clear();
				this.listBox1.Items.AddRange(ss);
			}
			se.Dispose();
		}

		private void button7_Click(object sender, System.EventArgs e)
		{
			// Does nothing when no entry is selected, which also covers a double-click on an empty
			// area.
			if(this.listBox1.SelectedIndex < 0){return;}
			ScheduleEdit se = new ScheduleEdit((Settings.ScheduleSetting)(this.listBox1.SelectedItem),this.listBox1.Items);
			if(DialogResult.OK == se.ShowDialog(this))
			{
				// The list is copied out, sorted and put back after editing, so it stays in the
				// same order as after an add.
				Settings.ScheduleSetting[] ss = new Settings.ScheduleSetting[this.listBox1.Items.Count];
				ss[0] = se.ScheduleSetting;
				this.listBox1.Items.CopyTo(ss,0);
				Array.Sort(ss);				
				this.listBox1.Items.Clear();
				this.listBox1.Items.AddRange(ss);
			}
			se.Dispose();
		}

		private void button8_Click(object sender, System.EventArgs e)
		{
			if(this.listBox1.SelectedIndex < 0){return;}
			// Removes only from the list box; the setting object changes when SaveScheduleSetting
			// runs on OK.
			this.listBox1.Items.RemoveAt(this.listBox1.SelectedIndex);
		}

		private void listBox1_DoubleClick(object sender, System.EventArgs e)
		{
			this.button7_Click(sender,e);
		}

		private void checkBox7_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enables or disables the proxy host and port group together with the proxy check box.
			this.groupBox6.Enabled = checkBox7.Checked;	
		}

		private void checkBox8_CheckedChanged(object sender, System.EventArgs e)
		{
			this.groupBox7.Enabled = checkBox8.Checked;
		}
	}
}
