/*
 * Downloads one WebDAV file with HTTP GET into a local file, either whole or as a byte range. It
 * adds each read to the inherited byte counter, so another thread can watch progress through
 * SentByte and stop it through Cancel. The constructor only stores settings; Run does the whole
 * transfer and then copies the server's timestamps onto the local file. Failures are logged and
 * added to Errors instead of being rethrown. Logger calls lock on the LogManager type so threads
 * sharing a logger do not interleave dumps.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Collections;
using ElriBex.Proself.Connection.Log;

namespace ElriBex.Proself.Connection.Thread
{
	/// <summary>
	/// ダウンロードスレッド
	/// </summary>
	public class DownloadThread : FileTransferThread
	{
		/// <summary>
		/// クライアントファイルパス
		/// </summary>
		private string downFile;
		
		
		/// <summary>
		/// Content-Rangeでの送受信に使用する開始バイト
		/// </summary>
		private long startBytes = 0;
		
		/// <summary>
		/// Content-Rangeでの送受信に使用する終了バイト
		/// </summary>
		private long endBytes = -1;

		/// <summary>
		/// DAVファイルパス
		/// </summary>
		private string DAVFilePath;

		/// <summary>
		/// A positive start or a non-negative end makes Run append to the local file and send a
		/// Range header. The defaults 0 and -1 fetch the whole file into a newly created file.
		/// </summary>
		public DownloadThread(string downFile_, string DAVFilePath_, long startBytes, long endBytes, CustomCertificatePolicy policy, LogManager log_, NetworkCredential myCredentialCache_, WebProxy proxy, bool isProself)
		{
			this.downFile = downFile_;
			this.DAVFilePath = DAVFilePath_;
			this.policy = policy;
			this.startBytes = startBytes;
			this.endBytes = endBytes;
			this.log = log_;
			this.myCredentialCache = myCredentialCache_;
			this.isProself = isProself;
			this.proxy = proxy;
		}

		/// <summary>
		/// ファイルをダウンロードする。
		/// </summary>
		public void Run()
		{
			HttpWebRequest req = null;
			HttpWebResponse res = null;
			FileStream stream = null;
			StreamReader reader = null;
			Stream response = null;

			try
			{
				try
				{
					if ((startBytes > 0) || (endBytes >= 0))
					{
						stream = new FileStream(downFile, FileMode.Append);
						// Example: start 1000 with end -1 starts the count at 1000, so SentByte
						// tracks the total local size rather than only this response.
						this.sentbyte = startBytes;
					}
					else
					{
						stream = new FileStream(downFile, FileMode.Create);
					}
					// Content-Range有りでダウンロード
					req = (HttpWebRequest)WebRequest.Create(WebDAVConnection.URLEncode(this.DAVFilePath));
					req.Credentials = myCredentialCache;
					req.Method = "GET";
					req.ProtocolVersion = System.Net.HttpVersion.Version10;
					req.Headers.Add("Translate","f");


					if ((startBytes > 0) || (endBytes >= 0))
					{
						// With an end byte the range is inclusive, so 0 and 499 ask for the first
						// 500 bytes; without one, AddRange(start) asks from start to the end of
						// the file.
						if (endBytes >= 0)
							req.AddRange(startBytes, endBytes);
						else
							req.AddRange(startBytes);

					}
					// クライアント証明書
					if (policy.ClientCertificate !=null)
						req.ClientCertificates.Add(policy.ClientCertificate);
					// プロセルフの接続バージョン
					Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
					Version v = asm.GetName().Version;
					req.UserAgent = "Proself-Client/"+v.ToString();
					// プロキシの設定
					req.Proxy = this.proxy;
					// タイムアウトの指定
					req.Timeout = 20*1000;

					// The shared logger also keeps the last request text, so holding the lock
					// keeps whole dumps together across threads.
					lock(typeof(LogManager))
					{
						log.WriteLog(req);
					}

					res = (HttpWebResponse)req.GetResponse();

					// Content-Typeを表示する
					Console.WriteLine("Content type: " + res.ContentType);
					Console.WriteLine("Content length: " + res.ContentLength);
					lock(typeof(LogManager))
					{
						log.WriteLog(res);
					}
					
					
					response = res.GetResponseStream();
					byte[] buffer = new byte[8192];
					int recvBytesByCount=0;

					if (startBytes > 0) stream.Seek(startBytes,System.IO.SeekOrigin.Begin);
					// Cancel is checked only after each read, so the current chunk is still
					// written. A cancelled download keeps its partial data and still gets its
					// timestamps applied.
					do
					{
						recvBytesByCount = response.Read(buffer, 0, buffer.Length);
						stream.Write(buffer, 0, recvBytesByCount);
						this.sentbyte += recvBytesByCount;
					} while(!this.cancel && recvBytesByCount > 0);
					stream.Close();

					//ファイル時刻の修正
					FileInfo fi = new FileInfo( downFile );
					// The write time comes from Last-Modified, and the creation time from
					// X-NG-CreationDate when present. A date that fails to parse is caught below
					// and recorded as an error, even though the data is already on disk.
					System.DateTime t = res.LastModified;
					fi.LastWriteTime = t;
					string creationDate = res.GetResponseHeader("X-NG-CreationDate");
					if (creationDate!=null && creationDate!="")
					{
						DateTime ct = System.DateTime.Parse(creationDate);
						fi.CreationTime = ct;
					}
					fi.Refresh();

					stream = null;
					response.Close();
					response =null;

				}
				catch (IOException e)
				{
					// The list is created on the first error and stays null after a successful
					// run, so callers must check Errors after the thread ends.
					if (errors == null) errors = new ArrayList();
					errors.Add(new FileTransferExceptionContainer(this.DAVFilePath, this.downFile, e));
					lock(typeof(LogManager))
					{
						log.WriteLog(e);
					}
					return;
				}
				catch (System.Exception e)
				{
					// その他の送受信に起因するすべての例外
					if (errors == null) errors = new ArrayList();
					errors.Add(new FileTransferExceptionContainer(this.DAVFilePath, this.downFile, e));
					lock(typeof(LogManager))
					{
						log.WriteLog(e);
					}
					return;
				}

			}
			finally
			{
				// Runs on success, on error and after the early returns, closing whatever is still
				// open.
				if (stream !=null)
				{
					stream.Close();
					stream = null;
				}
				
				if (res != null)
				{
					res.Close();
					res = null;
				}

				if (response !=null)
				{
					response.Close();
					response = null;
				}

				if (reader !=null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
	}
}
