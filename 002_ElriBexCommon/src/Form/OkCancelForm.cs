/*
 * Base dialog with OK and Cancel buttons for subclasses to build on. The result starts as Cancel.
 * OK() and CANCEL() set Form.DialogResult, which closes the form when it was shown with
 * ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriBex.Common.Form
{
	/// <summary>
	/// OkCancelForm の概要の説明です。
	/// </summary>
	public class OkCancelForm : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Button OKButton;
		protected System.Windows.Forms.Button CancelButton_;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OkCancelForm()
		{   
			InitializeComponent();
			CANCEL();
		}
	
		protected void OK()
		{
			DialogResult = DialogResult.OK;
		}

		protected void CANCEL()
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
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
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.CancelButton_ = new System.Windows.Forms.Button();
			this.OKButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// CancelButton_
			// 
			this.CancelButton_.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelButton_.Location = new System.Drawing.Point(208, 240);
			this.CancelButton_.Name = "CancelButton_";
			this.CancelButton_.Size = new System.Drawing.Size(72, 24);
			this.CancelButton_.TabIndex = 3;
			this.CancelButton_.Text = "Cancel";
			this.CancelButton_.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(120, 240);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(72, 24);
			this.OKButton.TabIndex = 2;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new System.EventHandler(this.OKbutton_Click);
			// 
			// OkCancelForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.CancelButton_;
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.CancelButton_);
			this.Controls.Add(this.OKButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "OkCancelForm";
			this.Text = "OkCancelForm";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Enter also reaches this handler, since OKButton is the form's AcceptButton; Esc and the
		/// Cancel button end with Cancel.
		/// </summary>
		private void OKbutton_Click(object sender, System.EventArgs e)
		{
			OK();
		}

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			CANCEL();  
		}
	}
}
