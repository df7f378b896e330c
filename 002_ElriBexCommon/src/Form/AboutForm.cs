/*
 * Dialog that shows an application's product name and version, read at load time from the Assembly
 * passed to the constructor; the OK button closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriBex.Common.Form
{
	/// <summary>
	/// AboutForm の概要の説明です。
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Label VerValueLabel;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Label appNameLabel;
		protected System.Windows.Forms.Button button1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Reflection.Assembly asm;

		public AboutForm(System.Reflection.Assembly asm_)
		{
			InitializeComponent();
			// Stored after InitializeComponent but used only in the Load handler, which runs when
			// the form is shown, so it is set by then.
			asm = asm_;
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
			this.VerValueLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.appNameLabel = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// VerValueLabel
			// 
			this.VerValueLabel.Location = new System.Drawing.Point(64, 24);
			this.VerValueLabel.Name = "VerValueLabel";
			this.VerValueLabel.Size = new System.Drawing.Size(112, 16);
			this.VerValueLabel.TabIndex = 7;
			this.VerValueLabel.Text = "0.0";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Version.";
			// 
			// appNameLabel
			// 
			this.appNameLabel.Location = new System.Drawing.Point(8, 8);
			this.appNameLabel.Name = "appNameLabel";
			this.appNameLabel.Size = new System.Drawing.Size(240, 16);
			this.appNameLabel.TabIndex = 5;
			this.appNameLabel.Text = "AppName";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(89, 72);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 4;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// AboutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(258, 111);
			this.Controls.Add(this.VerValueLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.appNameLabel);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AboutForm";
			this.Text = "AboutForm";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);
		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			System.Version v = asm.GetName().Version;
			// The assembly must carry AssemblyProductAttribute; otherwise attr is null and the
			// next line throws.
			System.Reflection.AssemblyProductAttribute attr = (System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(System.Reflection.AssemblyProductAttribute));
			this.Text = "About "+attr.Product;
			appNameLabel.Text = attr.Product;
			// Version.ToString gives all four parts, e.g. 1.2.0.0.
			VerValueLabel.Text =v.ToString();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			Close(); 
		}
	}
}
