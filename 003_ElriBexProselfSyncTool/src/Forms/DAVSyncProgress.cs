/*
 * Progress window for a sync run whose counters are written by the worker thread and read every
 * 200 ms by a timer on the window's thread. It has two modes: while listup is set only the listing
 * text is shown, and after SetTotalFiles the count and bar show finished bytes plus the current
 * thread's sent bytes. Finish moves the current file's size into the finished totals and drops the
 * thread reference.
 */
using System;
using System.Windows.Forms;
using ElriBex.Common.Resource;
using ElriBex.Proself.Connection.Thread;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// 同期の進行状況を表示するウィンドウ。
	/// 作業スレッドからは値を設定するだけで、表示はタイマーでウィンドウのスレッドが更新する。
	/// </summary>
	public class DAVSyncProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.Label labelCount;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;

		private long totalBytes = 0;
		private long finishedBytes = 0;
		private int totalFiles = 0;
		private int finishedFiles = 0;
		private int listupTotal = 0;
		private int listupFiles = 0;
		private bool listup = false;
		private long currentSize = 0;
		private string fileText = "";
		private FileTransferThread thread = null;

		public DAVSyncProgress()
		{
			InitializeComponent();
			// 作業スレッドからの Close をこのスレッドに渡せるようにハンドルを作っておく
			IntPtr handle = this.Handle;
			timer1.Enabled = true;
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelFile = new System.Windows.Forms.Label();
			this.labelCount = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// labelFile
			// 
			this.labelFile.Location = new System.Drawing.Point(8, 8);
			this.labelFile.Name = "labelFile";
			this.labelFile.Size = new System.Drawing.Size(384, 32);
			this.labelFile.TabIndex = 0;
			// 
			// labelCount
			// 
			this.labelCount.Location = new System.Drawing.Point(8, 44);
			this.labelCount.Name = "labelCount";
			this.labelCount.Size = new System.Drawing.Size(384, 16);
			this.labelCount.TabIndex = 1;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 64);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(384, 16);
			this.progressBar1.TabIndex = 2;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(160, 88);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 24);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = ResourceMessage.GetMessage(typeof(DAVSyncProgress), 1);
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// DAVSyncProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(400, 128);
			this.ControlBox = false;
			this.Controls.Add(this.labelFile);
			this.Controls.Add(this.labelCount);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DAVSyncProgress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ResourceMessage.GetMessage(typeof(DAVSyncProgress), 2);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 転送するファイルの総バイト数とファイル数を設定する
		/// </summary>
		public void SetTotalFiles(long bytes, int files)
		{
			// Leaves listing mode and restarts the finished counters; the listing counters are not
			// reset here.
			listup = false;
			totalBytes = bytes;
			totalFiles = files;
			finishedBytes = 0;
			finishedFiles = 0;
		}

		/// <summary>
		/// 転送するファイルを1つ追加する
		/// </summary>
		public void AddTotalFileSize(long bytes)
		{
			totalBytes += bytes;
			totalFiles++;
		}

		/// <summary>
		/// 一覧取得で見つかった数を加える
		/// </summary>
		public void AddListupFiles(int files)
		{
			listup = true;
			listupTotal += files;
		}

		/// <summary>
		/// 一覧取得で1件調べた
		/// </summary>
		public void SetListupFiles()
		{
			listupFiles++;
			fileText = String.Format(ResourceMessage.GetMessage(typeof(DAVSyncProgress), 3), listupFiles, listupTotal);
		}

		public void SetFileName(string src, string dst, long size)
		{
			currentSize = size;
			fileText = String.Format(ResourceMessage.GetMessage(typeof(DAVSyncProgress), 4), src, dst);
		}

		public void SetThread(FileTransferThread thread)
		{
			this.thread = thread;
		}

		/// <summary>
		/// 1ファイルの転送が終わった
		/// </summary>
		public void Finish()
		{
			thread = null;
			// Adds the whole size given to SetFileName, even if the thread reported fewer bytes.
			finishedBytes += currentSize;
			finishedFiles++;
			currentSize = 0;
		}

		public void SetDeleteFileName(string name)
		{
			fileText = String.Format(ResourceMessage.GetMessage(typeof(DAVSyncProgress), 5), name);
		}

		public void SetCommitFileName(string name)
		{
			fileText = String.Format(ResourceMessage.GetMessage(typeof(DAVSyncProgress), 6), name);
		}

		/// <summary>
		/// どのスレッドから呼んでもウィンドウのスレッドで閉じる
		/// </summary>
		public new void Close()
		{
			if(IsDisposed)
			{
				return;
			}
			if(InvokeRequired)
			{
				// BeginInvoke queues the close on the window's thread and returns without waiting.
				BeginInvoke(new MethodInvoker(base.Close));
				return;
			}
			base.Close();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			labelFile.Text = fileText;
			if(listup)
			{
				labelCount.Text = "";
				return;
			}
			// Copied to a local so that a Finish on the worker thread between the null check and
			// reading SentByte cannot clear it mid-use.
			FileTransferThread t = thread;
			long sent = finishedBytes + (t != null ? Math.Min(t.SentByte, currentSize) : 0);
			labelCount.Text = String.Format(ResourceMessage.GetMessage(typeof(DAVSyncProgress), 7), finishedFiles, totalFiles, sent, totalBytes);
			// Example: totalBytes 1000, finishedBytes 600, currentSize 300 and SentByte 150 give
			// sent 750 and a bar value of 75. SentByte is capped at currentSize and the bar at
			// 100, and a totalBytes of zero shows 0.
			progressBar1.Value = totalBytes > 0 ? (int)Math.Min(100, sent * 100 / totalBytes) : 0;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
}
