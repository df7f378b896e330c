/*
 * Shows a dialog for a ScheduleSetting's weekday, hour and minute, using two drop-down lists and a
 * minute spinner. When the dialog closes with OK, it builds a candidate schedule from the
 * selections and checks it against the passed list. If any other entry compares equal, the dialog
 * stays open. Otherwise the values are written back into the same setting object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElriBex.Common.Resource;
using ElriBex.Proself.SyncTool.Settings;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// スケジュールの追加・編集ダイアログ。
	/// OK で渡されたスケジュール自身に曜日・時・分を書き込む。
	/// </summary>
	public class ScheduleEdit : ElriBex.Common.Form.OkCancelForm
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.NumericUpDown numericUpDown1;

		private ScheduleSetting setting;
		/// <summary>
		/// Items shown in the caller's list box; they are only read, to find duplicates.
		/// </summary>
		private ListBox.ObjectCollection listed;

		public ScheduleEdit(ScheduleSetting s, ListBox.ObjectCollection listed)
		{
			InitializeComponent();
			this.setting = s;
			this.listed = listed;

			// 0 は毎日、1～7 は日曜日～土曜日
			comboBox1.Items.Add(ResourceMessage.GetMessage(typeof(ScheduleSetting), 1));
			for(int i = 2; i <= 8; i++)
			{
				comboBox1.Items.Add(ResourceMessage.GetMessage(typeof(ScheduleSetting), i));
			}
			// 0 は毎時、1～24 は 0時～23時
			comboBox2.Items.Add(ResourceMessage.GetMessage(typeof(ScheduleSetting), 9));
			for(int i = 0; i < 24; i++)
			{
				comboBox2.Items.Add(String.Format(ResourceMessage.GetMessage(typeof(ScheduleSetting), 10), i));
			}
			// Index 0 is reserved for Allday, so other weeks shift up by one: a Week value of 0
			// selects index 1.
			comboBox1.SelectedIndex = s.Week == Week.Allday ? 0 : (int)s.Week + 1;
			// Hour -1 selects index 0, the every-hour entry; hour 0 selects index 1.
			comboBox2.SelectedIndex = s.Hour + 1;
			numericUpDown1.Value = s.Minute;
		}

		/// <summary>
		/// 編集したスケジュール
		/// </summary>
		public ScheduleSetting ScheduleSetting
		{
			get { return setting; }
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = ResourceMessage.GetMessage(typeof(ScheduleEdit), 1);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(96, 12);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(184, 20);
			this.comboBox1.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = ResourceMessage.GetMessage(typeof(ScheduleEdit), 2);
			// 
			// comboBox2
			// 
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.Location = new System.Drawing.Point(96, 52);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(184, 20);
			this.comboBox2.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = ResourceMessage.GetMessage(typeof(ScheduleEdit), 3);
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(96, 92);
			this.numericUpDown1.Maximum = new decimal(59);
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(184, 19);
			this.numericUpDown1.TabIndex = 2;
			// 
			// ScheduleEdit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBox2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.numericUpDown1);
			this.Name = "ScheduleEdit";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = ResourceMessage.GetMessage(typeof(ScheduleEdit), 4);
			this.ResumeLayout(false);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if(this.DialogResult == DialogResult.OK)
			{
				ScheduleSetting s = new ScheduleSetting(comboBox1.SelectedIndex == 0 ? Week.Allday : (Week)(comboBox1.SelectedIndex - 1),
					comboBox2.SelectedIndex - 1, (int)numericUpDown1.Value);
				// 編集中のもの以外に同じスケジュールがあれば受け付けない
				foreach(ScheduleSetting other in listed)
				{
					// The setting being edited is skipped, so saving it with unchanged values is
					// not reported as a duplicate.
					if(other != setting && other.CompareTo(s) == 0)
					{
						MessageBox.Show(this, ResourceMessage.GetMessage(typeof(ScheduleEdit), 5), ResourceMessage.GetMessage(typeof(ScheduleEdit), 4), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// Cancelling keeps the dialog open so the user can change the values; the
						// return skips both the write-back and base.OnClosing.
						e.Cancel = true;
						return;
					}
				}
				// Fields are copied into the passed object rather than replacing it, so the list
				// entry and the ScheduleSetting property both show the edit.
				setting.Week = s.Week;
				setting.Hour = s.Hour;
				setting.Minute = s.Minute;
			}
			base.OnClosing(e);
		}
	}
}
