/*
 * Builds text dumps of HTTP requests, responses and exceptions, and writes them to the console, an
 * appended file, or both, depending on the flags. Each category has its own on/off switch.
 * WriteLog for a request saves its text, and WriteLog for a response clears it. WriteLog for an
 * exception writes that saved text first, so the failed request is shown next to its error. Every
 * overload returns the text it built, whether or not it was written out.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using ElriBex.Common.Resource;

namespace ElriBex.Proself.Connection.Log
{
	/// <summary>
	/// ログの出力を管理するクラス。送受信データのロギング、例外時のログの詳細出力などを行う
	/// </summary>
	public class LogManager
	{
		/// <summary>
		/// Defaults: exception and request dumps are written, response dumps are not, and output
		/// goes only to the console until FileOption is set.
		/// </summary>
		private bool outExceptionLog = true;
		private bool outReqLog = true;
		private bool outResLog = false;
		private bool outConsole = true;
		private bool outFile = false;
		private string logPath;
		private Encoding encode = Encoding.GetEncoding("shift-jis");

		public Encoding Encode
		{
			set { encode = value; }
			get { return encode; }
		}

		/// <summary>
		/// Text of the latest request dump that has no response logged after it yet. An exception
		/// dump writes it first, and it is empty when no request is pending.
		/// </summary>
		private string lastReq = "";

		/// <summary>
		/// 例外時のログ出力の有無を設定・取得する
		/// </summary>
		public bool OutputExceptionLog
		{
			get { return outExceptionLog; }
			set { outExceptionLog = value; }
		}

		/// <summary>
		/// リクエスト送信時のログ出力の有無を設定・取得する
		/// </summary>
		public bool OutputRequestLog
		{
			get { return outReqLog; }
			set { outReqLog = value; }
		}

		/// <summary>
		/// レスポンス取得時のログ出力の有無を設定・取得する
		/// </summary>
		public bool OutputResponseLog
		{
			get { return outResLog; }
			set { outResLog = value; }
		}

		/// <summary>
		/// ログの出力先をコンソールに設定する。
		/// </summary>
		public bool ConsoleOption
		{
			get { return outConsole; }
			set { outConsole = value; }
		}

		/// <summary>
		/// ログの出力先をファイルに設定する。
		/// </summary>
		public bool FileOption
		{
			get
			{
				return outFile;
			}
			set
			{
				outFile = value;
			}
		}

		/// <summary>
		/// デフォルト(log.txt)
		/// </summary>
		public LogManager()
		{
			// Constants.DEFAULT_LOGFILE only sets the path; nothing is written there unless
			// FileOption is true.
			LogPath = Constants.DEFAULT_LOGFILE;
		}


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LogManager(string filePath)
		{
			LogPath = filePath;
		}

		/// <summary>
		/// ログの出力先ファイルを設定する。
		/// </summary>
		public string LogPath
		{
			get
			{
				return logPath;
			}
			set
			{
				logPath = value;
			}
		}

		/// <summary>
		/// レスポンスをログに出力する
		/// </summary>
		/// <param name="res">HttpWebResponse</param>
		/// <returns>出力ログ</returns>
		public string WriteLog(HttpWebResponse res)
		{
			// A null argument writes resource message 1 whatever the flags are, and returns an
			// empty string; the exception and request overloads do the same.
			if (res == null)
			{
				this.OutputLog(ResourceMessage.GetMessage(typeof(LogManager),1));
				return "";
			}
			// Written out only when response logging is on; the text is returned either way.
			string log = "";

			log += "Responce ------------------- \r\n";
			int i;
			log += ((int)res.StatusCode).ToString() + " " + res.StatusCode + "\r\n";
			for (i = 0; i < res.Headers.Count; i++)
			{
				// Authorization values are replaced by a fixed mask so credentials never reach the
				// log. The comparison is exact and case-sensitive.
				if (res.Headers.Keys[i] != "Authorization")
				{
					log += res.Headers.Keys[i] + ": " + res.Headers.Get(i) + "\r\n";
				}
				else
				{
					log += res.Headers.Keys[i] + ": " + "XXXXXXXX" + "\r\n";
				}
			}
			log += "---------------------------- \r\n\r\n";
			// Clearing the saved request means a later exception is not shown with a request that
			// already got its response.
			lastReq = "";
			if (OutputResponseLog)
			{
				this.OutputLog(log);
			}

			return log;
		}

		/// <summary>
		/// 例外情報をログに出力する
		/// </summary>
		/// <param name="ex">Exception</param>
		/// <returns>出力ログ</returns>
		public string WriteLog(Exception ex)
		{
			if (ex == null)
			{
				this.OutputLog(ResourceMessage.GetMessage(typeof(LogManager),1));
				return "";
			}
			string log = "";

			log += "Exception ------------------ \r\n";
			log += ex.Message + "\r\n";
			log += "\r\n";

			// Only the first inner exception's message is added; deeper inner exceptions are not
			// walked.
			if (ex.InnerException != null)
			{
				log += ex.InnerException.Message + "\r\n";
				log += "\r\n";
			}
			log += ex.StackTrace + "\r\n";

			log += "---------------------------- \r\n\r\n";

			// The saved request is written even when request logging is off. If none is pending,
			// an empty string is output, which the console shows as a blank line.
			if (OutputExceptionLog)
			{
				//直前のrequest情報も表示
				this.OutputLog(lastReq);

				this.OutputLog(log);
			}
			return log;
		}

		/// <summary>
		/// リクエスト情報をログに出力する
		/// </summary>
		/// <param name="req">HttpWebRequest</param>
		/// <returns>出力ログ</returns>
		public string WriteLog(HttpWebRequest req)
		{
			//引数checkにより、nullは"request is null.error"があったので
			if (req == null)
			{
				this.OutputLog(ResourceMessage.GetMessage(typeof(LogManager),1));
				return "";
			}
			string log = "";
			log += "Request -------------------- \r\n";
			int i;
			log += "Date: " + System.DateTime.Now + "\r\n";
			// The Host line shows the URI the proxy returns for the address: the proxy's own
			// address when one applies, or the target address when it is bypassed.
			log += "Host: " + req.Proxy.GetProxy(req.Address) + "\r\n";
			log += "\r\n";
			log += req.Method + " " + req.RequestUri + "\r\n";
			for (i = 0; i < req.Headers.Count; i++)
			{
				if (req.Headers.Keys[i] != "Authorization")
				{
					log += req.Headers.Keys[i] + ": " + req.Headers.Get(i) + "\r\n";
				}
				else
				{
					log += req.Headers.Keys[i] + ": " + "XXXXXXXX" + "\r\n";
				}
			}
			log += "---------------------------- \r\n\r\n";
			// Saved before the flag check, so a later exception can still show this request when
			// request logging is disabled.
			lastReq = log;
			if (OutputRequestLog)
			{
				this.OutputLog(log);
			}

			return log;
		}

		/// <summary>
		/// 任意の文字列をログに出力する
		/// </summary>
		/// <param name="str">任意の文字列</param>
		/// <returns>出力ログ</returns>
		public string WriteLog(string str)
		{
			// Plain strings skip every category flag and go straight to whichever outputs are
			// enabled.
			this.OutputLog(str);
			return str;
		}

		private void OutputLog(string str)
		{
			// The file is opened in append mode and closed on each call, so each entry reaches
			// LogPath at once. File and console output are independent.
			if (FileOption)
			{
				StreamWriter sw = new StreamWriter(this.LogPath, true);
				sw.Write(str);
				sw.Flush();
				sw.Close();
			}
			if (ConsoleOption)
			{
				Console.WriteLine(str);
			}
		}
	}
}
