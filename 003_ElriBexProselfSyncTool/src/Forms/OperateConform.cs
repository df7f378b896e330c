/*
 * Asks the user what to do with one file during a sync. The constructor picks a message and two
 * operations from the ConformType. The first two buttons store operates[0] or operates[1] as
 * Result and close with OK, while the third is the cancel button and leaves Result at Cancel.
 * OperateSame reports the checkbox so the same choice can be reused.
 */
using System;
using System.Windows.Forms;
using ElriBex.Common.Resource;
using ElriBex.Proself.SyncTool.OperateManager;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// 確認する操作の種類
	/// </summary>
	public enum ConformType
	{
		/// <summary>
		/// ローカルとサーバの両方で変更された
		/// </summary>
		Conflict,
		/// <summary>
		/// ローカルで削除された（サーバ側の操作を確認する）
		/// </summary>
		ServerDelete,
		/// <summary>
		/// サーバで削除された（ローカル側の操作を確認する）
		/// </summary>
		LocalDelete
	}

	/// <summary>
	/// 同期中のファイル操作を利用者に確認するダイアログ
	/// </summary>
	public class OperateConform : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.ComponentModel.Container components = null;

		private FileOperate[] operates;
		private FileOperate result = FileOperate.Cancel;

		public OperateConform(ConformType type, string filename, bool isFile)
		{
			InitializeComponent();

			// isFile picks one of two resource messages, which is used as the first format
			// argument.
			string kind = ResourceMessage.GetMessage(typeof(OperateConform), isFile ? 8 : 9);
			switch(type)
			{
				case ConformType.Conflict:
					label1.Text = String.Format(ResourceMessage.GetMessage(typeof(OperateConform), 1), kind, filename);
					// The array order decides the buttons: index 0 goes to button1 and index 1 to
					// button2.
					operates = new FileOperate[]{FileOperate.Upload, FileOperate.Download};
					break;
				case ConformType.ServerDelete:
					label1.Text = String.Format(ResourceMessage.GetMessage(typeof(OperateConform), 2), kind, filename);
					operates = new FileOperate[]{FileOperate.Delete, FileOperate.Download};
					break;
				// Handles LocalDelete and any other value, offering Delete or Upload.
				default:
					label1.Text = String.Format(ResourceMessage.GetMessage(typeof(OperateConform), 3), kind, filename);
					operates = new FileOperate[]{FileOperate.Delete, FileOperate.Upload};
					break;
			}
			button1.Text = GetOperateText(operates[0]);
			button2.Text = GetOperateText(operates[1]);
		}

		/// <summary>
		/// 選ばれた操作（閉じられた場合は Cancel）
		/// </summary>
		public FileOperate Result
		{
			get { return result; }
		}

		/// <summary>
		/// 以降も同じ操作を行う
		/// </summary>
		public bool OperateSame
		{
			get { return checkBox1.Checked; }
		}

		private static string GetOperateText(FileOperate operate)
		{
			switch(operate)
			{
				case FileOperate.Upload:
					return ResourceMessage.GetMessage(typeof(OperateConform), 4);
				case FileOperate.Download:
					return ResourceMessage.GetMessage(typeof(OperateConform), 5);
				// Delete and any other operation share this label.
				default:
					return ResourceMessage.GetMessage(typeof(OperateConform), 6);
			}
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
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 56);
			this.label1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(8, 96);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 24);
			this.button1.TabIndex = 1;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(140, 96);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(120, 24);
			this.button2.TabIndex = 2;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.Location = new System.Drawing.Point(272, 96);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(120, 24);
			this.button3.TabIndex = 3;
			this.button3.Text = ResourceMessage.GetMessage(typeof(OperateConform), 7);
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(8, 68);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(384, 20);
			this.checkBox1.TabIndex = 4;
			this.checkBox1.Text = ResourceMessage.GetMessage(typeof(OperateConform), 10);
			// 
			// OperateConform
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button3;
			this.ClientSize = new System.Drawing.Size(400, 128);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OperateConform";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ResourceMessage.GetMessage(typeof(OperateConform), 11);
			this.ResumeLayout(false);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			result = operates[0];
			// Setting DialogResult to OK closes a modally shown form with Result already set.
			this.DialogResult = DialogResult.OK;
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			result = operates[1];
			this.DialogResult = DialogResult.OK;
		}
	}
}
