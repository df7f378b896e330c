/*
 * Lists each item the sync manager reports as modified, with a column naming the sync action for
 * that item. The action text comes from the item's state bits, read in a fixed order of priority.
 * The dialog closes through its single button or the Escape key.
 */
using System;
using System.Windows.Forms;
using ElriBex.Common.Resource;
using ElriBex.Proself.SyncTool.OperateManager;
using ElriBex.Proself.SyncTool.Util.Inspect;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// 同期で処理される項目と、その処理内容の一覧
	/// </summary>
	public class SyncList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;

		public SyncList(FileSyncManager sync)
		{
			InitializeComponent();
			foreach(FileDataInfo fdi in sync.ModifiedItems)
			{
				ListViewItem item = new ListViewItem(fdi.FileData.FileName);
				item.SubItems.Add(GetOperateText(fdi.State));
				listView1.Items.Add(item);
			}
		}

		/// <summary>
		/// 状態ビットから同期で行われる処理の表示文字列を返す
		/// </summary>
		private static string GetOperateText(int state)
		{
			// "local" is the upload bit and "server" is the download bit; when local is false, the
			// download-side message is used.
			bool local = (state & FileDataInfo.STATE_UPLOAD) != 0;
			bool server = (state & FileDataInfo.STATE_DOWNLOAD) != 0;
			// This is checked first, so an item with both bits set gets this message even if its
			// delete or folder bits are also set.
			if(local && server)
			{
				return ResourceMessage.GetMessage(typeof(SyncList), 8);
			}
			// Only the low 16 bits are compared, and they must equal the delete value exactly, not
			// just include it.
			if((state & 0xFFFF) == FileDataInfo.STATE_DELETE)
			{
				return ResourceMessage.GetMessage(typeof(SyncList), local ? 6 : 7);
			}
			if((state & FileDataInfo.STATE_FOLDER) != 0)
			{
				return ResourceMessage.GetMessage(typeof(SyncList), local ? 9 : 10);
			}
			return ResourceMessage.GetMessage(typeof(SyncList), local ? 4 : 5);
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
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(8, 8);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(464, 264);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = ResourceMessage.GetMessage(typeof(SyncList), 2);
			this.columnHeader1.Width = 300;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = ResourceMessage.GetMessage(typeof(SyncList), 3);
			this.columnHeader2.Width = 150;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Location = new System.Drawing.Point(392, 280);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = ResourceMessage.GetMessage(typeof(SyncList), 11);
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// SyncList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button1;
			this.ClientSize = new System.Drawing.Size(480, 312);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SyncList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ResourceMessage.GetMessage(typeof(SyncList), 1);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The button is also the CancelButton, so Escape closes the dialog too.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
