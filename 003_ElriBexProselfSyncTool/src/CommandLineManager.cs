/*
 * Turns command-line switches into a SettingFile for background runs. Parse needs both L (local
 * path) and S (server path); the other switches only override defaults. The result is stored and
 * exposed through Setting only when GetServerRoot also returns a non-null root.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElriBex.Common.CommandLine;
using ElriBex.Proself.SyncTool.Settings;
using ElriBex.Proself.SyncTool.OperateManager;

namespace ElriBex.Proself.SyncTool
{
	/// <summary>
	/// コマンドライン（バックグラウンドモード）の引数を設定に変換するクラス
	/// </summary>
	public class CommandLineManager
	{
		private CommandLineParser parser;
		private SettingFile setting = null;

		public CommandLineManager(string[] args)
		{
			parser = new CommandLineParser(args);
		}

		public CommandLineParser Parser
		{
			get { return parser; }
		}

		/// <summary>
		/// Parse で作成した設定
		/// </summary>
		public SettingFile Setting
		{
			get { return setting; }
		}

		/// <summary>
		/// プログラムと同じフォルダの ConsoleHelp.txt を表示する
		/// </summary>
		public void ShowHelp()
		{
			string path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Constants.COMMANDLINE_HELP_FILE);
			MessageBox.Show(File.ReadAllText(path), Application.ProductName);
		}

		/// <summary>
		/// 引数から設定を作成する。ローカル・サーバの指定が無いか、サーバルートが見つからなければ null を返す
		/// </summary>
		public SettingFile Parse()
		{
			string local = parser.GetSingleParameter("L");
			string server = parser.GetSingleParameter("S");
			if(local == null || server == null)
			{
				return null;
			}

			SettingFile s = new SettingFile();
			s.LocalPath = local;
			if(parser.GetSingleParameter("F") != null)
			{
				s.SyncInfo = parser.GetSingleParameter("F");
			}
			if(parser.GetSingleParameter("U") != null)
			{
				s.AuthInfo.UsrAcc = parser.GetSingleParameter("U");
			}
			if(parser.GetSingleParameter("P") != null)
			{
				s.AuthInfo.Password = parser.GetSingleParameter("P");
			}
			s.ServerPath = server;
			if(parser.GetSingleParameter("D") != null)
			{
				s.LogManager.LogPath = parser.GetSingleParameter("D");
				s.LogManager.FileOption = true;
			}
			// Z and R are flags: their presence alone turns the mode on, and their absence turns
			// it off.
			s.BackupMode = parser.HasOption("Z");
			s.RemoveMode = parser.HasOption("R");
			if(parser.GetSingleParameter("C1") != null)
			{
				// The value is parsed as an integer and cast straight to FileOperate, so
				// non-numeric text makes int.Parse throw FormatException out of Parse.
				s.ActionConfrict = (FileOperate)int.Parse(parser.GetSingleParameter("C1"));
			}
			if(parser.GetSingleParameter("C2") != null)
			{
				s.ActionServerDelete = (FileOperate)int.Parse(parser.GetSingleParameter("C2"));
			}
			if(parser.GetSingleParameter("C3") != null)
			{
				s.ActionLocalDelete = (FileOperate)int.Parse(parser.GetSingleParameter("C3"));
			}

			s.ServerRoot = s.GetServerRoot();
			// On this path setting is left untouched, so Setting still returns null or the result
			// of an earlier Parse.
			if(s.ServerRoot == null)
			{
				return null;
			}
			setting = s;
			return setting;
		}
	}
}
