/*
 * Login dialog for a server or proxy that edits an AuthInfomation in place. The constructor fills
 * the fields from it and picks the title and prompt by isProxy. Closing with OK copies the typed
 * account and password back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElriBex.Common.Resource;
using ElriBex.Proself.Connection;

namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// サーバまたはプロキシの認証ダイアログ。
	/// OK で入力されたアカウントとパスワードを渡された認証情報に書き戻す。
	/// </summary>
	public class DAVAuth : ElriBex.Common.Form.OkCancelForm
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;

		private AuthInfomation auth;

		public DAVAuth(AuthInfomation auth, bool retry, bool isProxy)
		{
			InitializeComponent();
			this.auth = auth;
			this.Text = ResourceMessage.GetMessage(typeof(DAVAuth), isProxy ? 2 : 1);
			label1.Text = ResourceMessage.GetMessage(typeof(DAVAuth), isProxy ? 4 : 3);
			// The red warning label stays empty unless retry is set, so a first prompt shows no
			// error line.
			label2.Text = retry ? ResourceMessage.GetMessage(typeof(DAVAuth), 5) : "";
			textBox1.Text = auth.UsrAcc;
			textBox2.Text = auth.Password;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(272, 48);
			this.label1.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.Red;
			this.label2.Location = new System.Drawing.Point(8, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(272, 32);
			this.label2.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(272, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = ResourceMessage.GetMessage(typeof(DAVAuth), 6);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 124);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(272, 19);
			this.textBox1.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 160);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(272, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = ResourceMessage.GetMessage(typeof(DAVAuth), 7);
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(8, 180);
			this.textBox2.Name = "textBox2";
			this.textBox2.PasswordChar = '*';
			this.textBox2.Size = new System.Drawing.Size(272, 19);
			this.textBox2.TabIndex = 1;
			// 
			// DAVAuth
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox2);
			this.Name = "DAVAuth";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// OK のときだけ入力を呼び出し元の認証情報に書き戻す
			if(this.DialogResult == DialogResult.OK)
			{
				auth.UsrAcc = textBox1.Text;
				auth.Password = textBox2.Text;
			}
			base.OnClosing(e);
		}
	}
}
