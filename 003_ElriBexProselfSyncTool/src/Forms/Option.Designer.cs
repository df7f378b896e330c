namespace ElriBex.Proself.SyncTool.Forms
{
	public partial class Option
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.TextBox textBox5;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.CheckBox checkBox7;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBox6;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBox7;
		private System.Windows.Forms.CheckBox checkBox8;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox textBox8;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textBox9;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.Windows.Forms.RadioButton radioButton5;
		private System.Windows.Forms.RadioButton radioButton6;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton radioButton7;
		private System.Windows.Forms.RadioButton radioButton8;
		private System.Windows.Forms.RadioButton radioButton9;
		private System.Windows.Forms.CheckBox checkBox4;
		private System.Windows.Forms.CheckBox checkBox6;
		private System.Windows.Forms.CheckBox checkBox5;
		private System.Windows.Forms.TextBox textBoxLogpath;
		private System.Windows.Forms.Button ButtonLogoutputRef;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button3 = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.textBox5 = new System.Windows.Forms.TextBox();
			this.button5 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.checkBox7 = new System.Windows.Forms.CheckBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBox6 = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.textBox7 = new System.Windows.Forms.TextBox();
			this.checkBox8 = new System.Windows.Forms.CheckBox();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.textBox8 = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.textBox9 = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.button6 = new System.Windows.Forms.Button();
			this.button7 = new System.Windows.Forms.Button();
			this.button8 = new System.Windows.Forms.Button();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.radioButton5 = new System.Windows.Forms.RadioButton();
			this.radioButton6 = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.radioButton7 = new System.Windows.Forms.RadioButton();
			this.radioButton8 = new System.Windows.Forms.RadioButton();
			this.radioButton9 = new System.Windows.Forms.RadioButton();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.checkBox5 = new System.Windows.Forms.CheckBox();
			this.textBoxLogpath = new System.Windows.Forms.TextBox();
			this.ButtonLogoutputRef = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.TabPages.Add(this.tabPage1);
			this.tabControl1.TabPages.Add(this.tabPage2);
			this.tabControl1.TabPages.Add(this.tabPage3);
			this.tabControl1.TabPages.Add(this.tabPage4);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Size = new System.Drawing.Size(464, 344);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.textBox1);
			this.tabPage1.Controls.Add(this.button3);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.textBox2);
			this.tabPage1.Controls.Add(this.checkBox2);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.textBox3);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.textBox4);
			this.tabPage1.Controls.Add(this.checkBox1);
			this.tabPage1.Controls.Add(this.textBox5);
			this.tabPage1.Controls.Add(this.button5);
			this.tabPage1.Controls.Add(this.button4);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(456, 318);
			this.tabPage1.TabIndex = 1;
			this.tabPage1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 23);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.checkBox7);
			this.tabPage2.Controls.Add(this.groupBox6);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(456, 318);
			this.tabPage2.TabIndex = 2;
			this.tabPage2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 24);
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label9);
			this.tabPage3.Controls.Add(this.listBox1);
			this.tabPage3.Controls.Add(this.button6);
			this.tabPage3.Controls.Add(this.button7);
			this.tabPage3.Controls.Add(this.button8);
			this.tabPage3.Controls.Add(this.checkBox3);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(456, 318);
			this.tabPage3.TabIndex = 3;
			this.tabPage3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 25);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.groupBox1);
			this.tabPage4.Controls.Add(this.groupBox2);
			this.tabPage4.Controls.Add(this.groupBox3);
			this.tabPage4.Controls.Add(this.checkBox4);
			this.tabPage4.Controls.Add(this.checkBox6);
			this.tabPage4.Controls.Add(this.checkBox5);
			this.tabPage4.Controls.Add(this.textBoxLogpath);
			this.tabPage4.Controls.Add(this.ButtonLogoutputRef);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(456, 318);
			this.tabPage4.TabIndex = 4;
			this.tabPage4.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 26);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 27);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 30);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(360, 19);
			this.textBox1.TabIndex = 6;
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(376, 28);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(72, 22);
			this.button3.TabIndex = 7;
			this.button3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 28);
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(440, 16);
			this.label2.TabIndex = 8;
			this.label2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 29);
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(8, 78);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(440, 19);
			this.textBox2.TabIndex = 9;
			// 
			// checkBox2
			// 
			this.checkBox2.Location = new System.Drawing.Point(8, 106);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(440, 20);
			this.checkBox2.TabIndex = 10;
			this.checkBox2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 30);
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 132);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.TabIndex = 11;
			this.label3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 31);
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(120, 130);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(200, 19);
			this.textBox3.TabIndex = 12;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(24, 158);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.TabIndex = 13;
			this.label4.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 32);
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(120, 156);
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new System.Drawing.Size(200, 19);
			this.textBox4.TabIndex = 14;
			this.textBox4.PasswordChar = '*';
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(8, 186);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(440, 20);
			this.checkBox1.TabIndex = 15;
			this.checkBox1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 33);
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// textBox5
			// 
			this.textBox5.Location = new System.Drawing.Point(24, 210);
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new System.Drawing.Size(344, 19);
			this.textBox5.TabIndex = 16;
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(376, 208);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(72, 22);
			this.button5.TabIndex = 17;
			this.button5.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 28);
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(8, 248);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(160, 24);
			this.button4.TabIndex = 18;
			this.button4.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 34);
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// checkBox7
			// 
			this.checkBox7.Location = new System.Drawing.Point(8, 12);
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.Size = new System.Drawing.Size(440, 20);
			this.checkBox7.TabIndex = 19;
			this.checkBox7.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 35);
			this.checkBox7.CheckedChanged += new System.EventHandler(this.checkBox7_CheckedChanged);
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.label5);
			this.groupBox6.Controls.Add(this.textBox6);
			this.groupBox6.Controls.Add(this.label6);
			this.groupBox6.Controls.Add(this.textBox7);
			this.groupBox6.Controls.Add(this.checkBox8);
			this.groupBox6.Controls.Add(this.groupBox7);
			this.groupBox6.Location = new System.Drawing.Point(8, 36);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(440, 208);
			this.groupBox6.TabIndex = 20;
			this.groupBox6.TabStop = false;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 16);
			this.label5.TabIndex = 21;
			this.label5.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 36);
			// 
			// textBox6
			// 
			this.textBox6.Location = new System.Drawing.Point(96, 20);
			this.textBox6.Name = "textBox6";
			this.textBox6.Size = new System.Drawing.Size(240, 19);
			this.textBox6.TabIndex = 22;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 52);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 23;
			this.label6.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 37);
			// 
			// textBox7
			// 
			this.textBox7.Location = new System.Drawing.Point(96, 48);
			this.textBox7.Name = "textBox7";
			this.textBox7.Size = new System.Drawing.Size(80, 19);
			this.textBox7.TabIndex = 24;
			// 
			// checkBox8
			// 
			this.checkBox8.Location = new System.Drawing.Point(8, 78);
			this.checkBox8.Name = "checkBox8";
			this.checkBox8.Size = new System.Drawing.Size(420, 20);
			this.checkBox8.TabIndex = 25;
			this.checkBox8.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 38);
			this.checkBox8.CheckedChanged += new System.EventHandler(this.checkBox8_CheckedChanged);
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.label7);
			this.groupBox7.Controls.Add(this.textBox8);
			this.groupBox7.Controls.Add(this.label8);
			this.groupBox7.Controls.Add(this.textBox9);
			this.groupBox7.Location = new System.Drawing.Point(8, 102);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(424, 96);
			this.groupBox7.TabIndex = 26;
			this.groupBox7.TabStop = false;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 28);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 16);
			this.label7.TabIndex = 27;
			this.label7.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 31);
			// 
			// textBox8
			// 
			this.textBox8.Location = new System.Drawing.Point(96, 24);
			this.textBox8.Name = "textBox8";
			this.textBox8.Size = new System.Drawing.Size(240, 19);
			this.textBox8.TabIndex = 28;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 60);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 16);
			this.label8.TabIndex = 29;
			this.label8.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 32);
			// 
			// textBox9
			// 
			this.textBox9.Location = new System.Drawing.Point(96, 56);
			this.textBox9.Name = "textBox9";
			this.textBox9.Size = new System.Drawing.Size(240, 19);
			this.textBox9.TabIndex = 30;
			this.textBox9.PasswordChar = '*';
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(340, 16);
			this.label9.TabIndex = 31;
			this.label9.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 39);
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(8, 28);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(340, 220);
			this.listBox1.TabIndex = 32;
			this.listBox1.ItemHeight = 12;
			this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
			// 
			// button6
			// 
			this.button6.Location = new System.Drawing.Point(360, 28);
			this.button6.Name = "button6";
			this.button6.Size = new System.Drawing.Size(88, 24);
			this.button6.TabIndex = 33;
			this.button6.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 40);
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(360, 60);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(88, 24);
			this.button7.TabIndex = 34;
			this.button7.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 41);
			this.button7.Click += new System.EventHandler(this.button7_Click);
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(360, 92);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(88, 24);
			this.button8.TabIndex = 35;
			this.button8.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 42);
			this.button8.Click += new System.EventHandler(this.button8_Click);
			// 
			// checkBox3
			// 
			this.checkBox3.Location = new System.Drawing.Point(8, 256);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(440, 20);
			this.checkBox3.TabIndex = 36;
			this.checkBox3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 43);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.radioButton3);
			this.groupBox1.Location = new System.Drawing.Point(8, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 62);
			this.groupBox1.TabIndex = 37;
			this.groupBox1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 44);
			this.groupBox1.TabStop = false;
			// 
			// radioButton1
			// 
			this.radioButton1.Location = new System.Drawing.Point(8, 24);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(140, 28);
			this.radioButton1.TabIndex = 38;
			this.radioButton1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 45);
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(152, 24);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(140, 28);
			this.radioButton2.TabIndex = 39;
			this.radioButton2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 46);
			// 
			// radioButton3
			// 
			this.radioButton3.Location = new System.Drawing.Point(296, 24);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(140, 28);
			this.radioButton3.TabIndex = 40;
			this.radioButton3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 47);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButton4);
			this.groupBox2.Controls.Add(this.radioButton5);
			this.groupBox2.Controls.Add(this.radioButton6);
			this.groupBox2.Location = new System.Drawing.Point(8, 70);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(440, 62);
			this.groupBox2.TabIndex = 41;
			this.groupBox2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 48);
			this.groupBox2.TabStop = false;
			// 
			// radioButton4
			// 
			this.radioButton4.Location = new System.Drawing.Point(8, 24);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new System.Drawing.Size(140, 28);
			this.radioButton4.TabIndex = 42;
			this.radioButton4.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 49);
			// 
			// radioButton5
			// 
			this.radioButton5.Location = new System.Drawing.Point(152, 24);
			this.radioButton5.Name = "radioButton5";
			this.radioButton5.Size = new System.Drawing.Size(140, 28);
			this.radioButton5.TabIndex = 43;
			this.radioButton5.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 50);
			// 
			// radioButton6
			// 
			this.radioButton6.Location = new System.Drawing.Point(296, 24);
			this.radioButton6.Name = "radioButton6";
			this.radioButton6.Size = new System.Drawing.Size(140, 28);
			this.radioButton6.TabIndex = 44;
			this.radioButton6.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 47);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.radioButton7);
			this.groupBox3.Controls.Add(this.radioButton8);
			this.groupBox3.Controls.Add(this.radioButton9);
			this.groupBox3.Location = new System.Drawing.Point(8, 136);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(440, 62);
			this.groupBox3.TabIndex = 45;
			this.groupBox3.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 51);
			this.groupBox3.TabStop = false;
			// 
			// radioButton7
			// 
			this.radioButton7.Location = new System.Drawing.Point(8, 24);
			this.radioButton7.Name = "radioButton7";
			this.radioButton7.Size = new System.Drawing.Size(140, 28);
			this.radioButton7.TabIndex = 46;
			this.radioButton7.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 52);
			// 
			// radioButton8
			// 
			this.radioButton8.Location = new System.Drawing.Point(152, 24);
			this.radioButton8.Name = "radioButton8";
			this.radioButton8.Size = new System.Drawing.Size(140, 28);
			this.radioButton8.TabIndex = 47;
			this.radioButton8.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 53);
			// 
			// radioButton9
			// 
			this.radioButton9.Location = new System.Drawing.Point(296, 24);
			this.radioButton9.Name = "radioButton9";
			this.radioButton9.Size = new System.Drawing.Size(140, 28);
			this.radioButton9.TabIndex = 48;
			this.radioButton9.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 47);
			// 
			// checkBox4
			// 
			this.checkBox4.Location = new System.Drawing.Point(8, 204);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(440, 20);
			this.checkBox4.TabIndex = 49;
			this.checkBox4.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 54);
			// 
			// checkBox6
			// 
			this.checkBox6.Location = new System.Drawing.Point(8, 226);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size(440, 20);
			this.checkBox6.TabIndex = 50;
			this.checkBox6.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 55);
			// 
			// checkBox5
			// 
			this.checkBox5.Location = new System.Drawing.Point(8, 248);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new System.Drawing.Size(440, 20);
			this.checkBox5.TabIndex = 51;
			this.checkBox5.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 56);
			this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
			// 
			// textBoxLogpath
			// 
			this.textBoxLogpath.Location = new System.Drawing.Point(24, 272);
			this.textBoxLogpath.Name = "textBoxLogpath";
			this.textBoxLogpath.Size = new System.Drawing.Size(344, 19);
			this.textBoxLogpath.TabIndex = 52;
			// 
			// ButtonLogoutputRef
			// 
			this.ButtonLogoutputRef.Location = new System.Drawing.Point(376, 270);
			this.ButtonLogoutputRef.Name = "ButtonLogoutputRef";
			this.ButtonLogoutputRef.Size = new System.Drawing.Size(72, 22);
			this.ButtonLogoutputRef.TabIndex = 53;
			this.ButtonLogoutputRef.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 28);
			this.ButtonLogoutputRef.Click += new System.EventHandler(this.ButtonLogoutputRef_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(312, 360);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 54;
			this.button1.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 57);
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(392, 360);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(72, 24);
			this.button2.TabIndex = 55;
			this.button2.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 58);
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// Option
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(480, 392);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Option";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(Option), 22);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox7.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
