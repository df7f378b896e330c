/*
 * Reads an XML settings file and an option switch, then runs SyncTool.exe from this program's
 * folder once for each target folder listed in the file. Main checks the arguments and builds an
 * instance, and main calls ParseXML to fill commandLineList before it starts any process. Each run
 * is waited for in turn, and the first nonzero exit code stops the remaining folders and becomes
 * the program's result. Each argument is escaped by EscapeArgument before it is placed inside
 * quotes.
 */
using System;
using System.Collections;

using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Security.Principal;
using System.IO;

namespace SyncToolBackup
{
	/// <summary>
	/// Web バックアップ側の起動の窓口となるクラス
	/// </summary>
	internal class SyncToolBackup
	{
		/// <summary>
		/// XML パス
		/// </summary>
		private string xmlPath;

		/// <summary>
		/// オプション
		/// </summary>
		private string option;

		/// <summary>
		/// 同期時の Web サーバ側ディレクトリ情報を保存したファイルのパスを取得する
		/// <since>1.0.0</since>
		/// </summary>
		/// <returns>同期情報ファイルのパス</returns>
		public static string GetDefaultSyncInfoFilePath()
		{
			// The path is under the user's roaming ApplicationData; ParseXML builds its per-folder
			// .psi files in the same Uploader folder.
			return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\Uploader\sync.psi";
		}

		/// <summary>
		/// SyncTool のパスを取得する
		/// </summary>
		public static string GetSyncToolPath()
		{
			// The result ends with the directory separator so a file name can be appended directly.
			return System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// コマンドラインリスト
		/// </summary>
		private System.Collections.ArrayList commandLineList = new System.Collections.ArrayList();

		/// <summary>
		/// 終了時にメッセージを表示するフラグ
		/// </summary>
		private bool showMessageOnExit = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="option">オプション</param>
		/// <param name="xmlPath">XMLのパス</param>
		/// <param name="showMessageOnExit">成功失敗したらメッセージを表示する</param>
		public SyncToolBackup(string option, string xmlPath, bool showMessageOnExit)
		{
			this.xmlPath = xmlPath;
			this.option = option;
			this.showMessageOnExit = showMessageOnExit;
		}

		/// <summary>
		/// メイン関数
		/// </summary>
		/// <returns>
		/// 0 正常終了
		/// 1 ユーザーによるキャンセル
		/// 2 ディスクの残りディスク容量不足
		/// 3 引数が不正
		/// </returns>
		public int main()
		{
			// コマンドライン構築。設定ファイルかオプションが不正なら何も実行しない
			if (!this.ParseXML())
			{
				return 3;
			}

			// コマンドライン実行
			foreach (String command in commandLineList)
			{
				try
				{
					String path = GetSyncToolPath() + "SyncTool.exe";
					// SyncTool.exe is expected beside this executable, and runs happen one at a
					// time because each is awaited before the next starts.
					System.Diagnostics.Process process = System.Diagnostics.Process.Start(path, command);
					process.WaitForExit();

					if (process.ExitCode != 0)
					{
						if (showMessageOnExit)
						{
							if (process.ExitCode == 1)
							{
								System.Windows.Forms.MessageBox.Show("Webバックアップが途中でキャンセルされました。 ", "Webバックアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
							}
							else if (process.ExitCode == 2)
							{
								System.Windows.Forms.MessageBox.Show("Webバックアップがサーバーの容量不足で終了しました。 ", "Webバックアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
							}
							else
							{
								System.Windows.Forms.MessageBox.Show("Webバックアップがエラーで終了しました。 ", "Webバックアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
							}
						}

						// Folders after a failing one are never started, and the child's code (1
						// cancel, 2 capacity, others error) is returned as-is.
						return process.ExitCode;
					}
				}
				catch (System.Exception e)
				{
					// 起動失敗
					System.Windows.Forms.MessageBox.Show("Webバックアップツールの起動に失敗しました。 \r\n\r\n" + e.Message, "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return 3;
				}

				if (showMessageOnExit)
				{
					// With /C the success message appears once per folder, not once for the whole
					// run.
					System.Windows.Forms.MessageBox.Show("Webバックアップが正常に終了しました。 ", "Webバックアップ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				}
			}

			//正常終了時は 0
			return 0;
		}

		/// <summary>
		/// XMLをParseし、コマンドラインに変換する
		/// </summary>
		/// <returns>設定ファイルとオプションが正しく読めたら true</returns>
		private bool ParseXML()
		{
			try
			{
				// ターゲットフォルダのパスを格納するアレイリスト
				System.Collections.ArrayList folderList = new System.Collections.ArrayList();

				// XMLファイルを読み込む
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.Load(this.xmlPath);

				String userAccount = null;
				String userPassword = null;
				String serverIP = null;

				# region XMLの解析

				// XMLの構造をCNとして調査し、各要素に割り当てるまでの処理
				foreach (XmlNode rootNode in doc.ChildNodes)
				{
					// Only a root element named uploadsetting is read, so a file with another root
					// yields no folders, and main then returns 0 without running anything.
					if (rootNode.HasChildNodes && rootNode.LocalName == "uploadsetting")
					{
						foreach (XmlNode node in rootNode.ChildNodes)
						{
							// ユーザ情報を探す
							if (node.LocalName == "userinfo")
							{
								if (node.HasChildNodes)
								{
									foreach (XmlNode entryNode in node.ChildNodes)
									{
										// ユーザアカウント
										if (entryNode.LocalName == "useraccount")
										{
											// If an element is repeated, the last one wins because
											// each match overwrites the earlier value.
											userAccount = entryNode.InnerText;
										}

										// ユーザパスワード
										if (entryNode.LocalName == "userpassword")
										{
											userPassword = entryNode.InnerText;
										}
									}
								}
							}

							// サーバー情報を探す
							if (node.LocalName == "serverinfo")
							{
								if (node.HasChildNodes)
								{
									foreach (XmlNode entryNode in node.ChildNodes)
									{
										// サーバー IP
										if (entryNode.LocalName == "serverip")
										{
											serverIP = entryNode.InnerText;
										}
									}
								}
							}

							// ターゲットフォルダ情報を探す
							if (node.LocalName == "targetfolders")
							{
								if (node.HasChildNodes)
								{
									foreach (XmlNode entryNode in node.ChildNodes)
									{
										// Every child of targetfolders is taken as a folder path,
										// whatever its element name.
										folderList.Add(entryNode.InnerText);
									}
								}
							}
						}
					}
				}

				#endregion

				#region コマンドラインの作成

				// オプションを受取めなかったときはコマンドラインを作れないので終了
				String optionString = "";

				// オプション文字列の作成
				if (this.option == "/B")
				{
					// These switch strings are passed to SyncTool verbatim after the per-folder
					// arguments.
					optionString = "/Z /C1 2 /C2 1 /C3 2";
				}
				else if (this.option == "/R")
				{
					optionString = "/C1 2 /C2 1 /C3 3";
				}
				else if (this.option == "/D")
				{
					optionString = "/Z /R";
				}
				else
				{
					System.Windows.Forms.MessageBox.Show("起動パラメータの指定が間違っています。/B /R /D のいずれかを指定してください。", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					// main runs nothing and returns 3.
					return false;
				}

				// コマンドラインの作成
				foreach (String folderPath in folderList)
				{
					// sync.psi の用の一時ディレクトリ作成
					String tmpDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Uploader");
					// CreateDirectory does nothing if the folder exists; it ensures the folder is
					// there before the .psi file is deleted or written.
					System.IO.Directory.CreateDirectory(tmpDir);

					// フォルダベース名取得
					string baseName = folderPath.Replace(@"\", "/");
					// For example, C:\Data\Docs becomes /Docs, including the leading slash. A path
					// with no separator gives LastIndexOf -1, so Substring throws and the catch
					// below returns false.
					baseName = baseName.Substring(baseName.LastIndexOf("/"));

					// sync.psiのパス
					string syncInfoPath = tmpDir.Replace(@"\", "/") + baseName + ".psi";

					// URL取得
					string url = "https://" + serverIP + "/${user}/Backup" + baseName;

					// ログファイルのパス
					string logPath = tmpDir + @"\log.txt";

					// 差分モードの時は、sync.psi を削除
					if (this.option == "/R")
					{
						// File.Delete does not throw when the file is already absent.
						System.IO.File.Delete(syncInfoPath);
					}

					// A null account or password becomes an empty quoted argument through
					// EscapeArgument. The log path keeps its backslashes, while the folder path
					// and .psi path use forward slashes.
					string commandLine = String.Format(@"/B /L ""{0}"" /S ""{1}"" /F ""{2}"" /U ""{3}"" /P ""{4}"" /D ""{5}"" {6}",
						EscapeArgument(folderPath.Replace(@"\", "/")), EscapeArgument(url), EscapeArgument(syncInfoPath), EscapeArgument(userAccount), EscapeArgument(userPassword), EscapeArgument(logPath), optionString);

					commandLineList.Add(commandLine);
				}

				#endregion
				return true;
			}
			catch (System.Exception e)
			{
				// Any failure, including a missing file or bad XML, is reported, and main runs none
				// of the folders and returns 3.
				System.Windows.Forms.MessageBox.Show("設定ファイルの読み込みに失敗しました。 \r\n\r\n" + e.Message, "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// 二重引用符で囲むコマンドライン引数をエスケープする
		/// </summary>
		/// <param name="value">引数の値</param>
		/// <returns>エスケープ後の値</returns>
		private static string EscapeArgument(string value)
		{
			// Returning an empty string lets a missing XML value still produce a well-formed pair
			// of quotes.
			if (value == null)
			{
				return "";
			}

			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int backslashes = 0;
			foreach (char ch in value)
			{
				// Backslashes are only counted here, because how many to emit depends on the
				// character that follows them.
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}

				if (ch == '"')
				{
					// Backslashes before a quote are doubled and one more escapes the quote
					// itself; for example, a\"b becomes a\\\"b.
					builder.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					// Backslashes followed by an ordinary character are literal, so they are
					// copied unchanged.
					builder.Append('\\', backslashes);
				}
				backslashes = 0;
				builder.Append(ch);
			}
			// Trailing backslashes are doubled because the caller adds a closing quote; for
			// example, C:\dir\ becomes C:\dir\\.
			builder.Append('\\', backslashes * 2);
			return builder.ToString();
		}

		/// <summary>
		/// 起動点
		/// </summary>
		/// <param name="args">
		/// 引数（オプション、XMLのパス）
		/// </param>
		/// <returns>
		/// 0 正常終了
		/// 1 ユーザーによるキャンセル
		/// 2 ディスクの残りディスク容量不足
		/// 3 引数が不正
		/// </returns>
		[System.STAThread()]
		private static int Main(string[] args)
		{
			// 正しい数で受け取れなかったら終了
			if (args.Length != 2 && args.Length != 3)
			{
				System.Windows.Forms.MessageBox.Show("起動パラメータの指定が間違っています。", "エラー", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return 3;
			}

			String xmlPath = "";
			String option = "";
			Boolean showMessageOnExit = false;

			if (args.Length == 3)
			{
				// With three arguments any first value is accepted, but only /C turns on the
				// result messages.
				if (args[0] == "/C")
				{
					showMessageOnExit = true;
				}
				xmlPath = args[1];
				option = args[2];
			}
			else
			{
				// With two arguments there is no message flag, so the XML path comes first and the
				// option second.
				xmlPath = args[0];
				option = args[1];
			}

			SyncToolBackup cm = new SyncToolBackup(option, xmlPath, showMessageOnExit);
			return cm.main();
		}
	}
}
