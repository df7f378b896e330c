/*
 * Uploads local files to WebDAV paths with HTTP PUT, one request per file, streaming each file in
 * 8192-byte blocks and optionally sending only a byte range. Run walks the source-to-destination
 * table in order and checks the shared cancel flag before each file; Upload checks it again before
 * each block. Failures are not thrown: each one is wrapped with its source and destination and
 * appended to the inherited errors list, so later files still run. sentbyte rises as bytes are
 * written and serves as the progress count.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using ElriBex.Proself.Connection.Log;
using ElriBex.Proself.Connection.Exceptions;

namespace ElriBex.Proself.Connection.Thread
{
	/// <summary>
	/// アップロードスレッド
	/// </summary>
	public class UploadThread : FileTransferThread
	{
		/// <summary>
		/// アップロード元ファイルパスとアップロード先パスの組
		/// </summary>
		private NameValueCollection table;

		/// <summary>
		/// Content-Rangeでの送受信に使用する開始バイト
		/// </summary>
		private long startBytes = 0;

		/// <summary>
		/// Content-Rangeでの送受信に使用する終了バイト
		/// </summary>
		private long endBytes = -1;

		/// <summary>
		/// 途中からのアップロードを行うかどうか
		/// </summary>
		private bool enableResume = false;

		/// <summary>
		/// The same startBytes and endBytes apply to every file in the table. They take effect only
		/// when enableResume is true, and an endBytes below zero means the file's last byte.
		/// </summary>
		public UploadThread(NameValueCollection table_, long startBytes, long endBytes, CustomCertificatePolicy policy, LogManager log_, NetworkCredential myCredentialCache_, WebProxy proxy, bool isProself, bool enableResume)
		{
			this.table = table_;
			this.startBytes = startBytes;
			this.endBytes = endBytes;
			this.policy = policy;
			this.log = log_;
			this.myCredentialCache = myCredentialCache_;
			this.proxy = proxy;
			this.isProself = isProself;
			this.enableResume = enableResume;
		}

		/// <summary>
		/// ファイルをアップロードする。
		/// </summary>
		public void Run()
		{
			foreach (string srcFile in table.Keys)
			{
				if (this.cancel) return;
				Upload(srcFile, table[srcFile]);
			}
		}

		private void Upload(string srcFile, string DAVFilePath)
		{
			HttpWebRequest req = null;
			HttpWebResponse res = null;
			FileStream stream = null;
			Stream request = null;

			try
			{
				try
				{
					stream = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					// Example: a 1000-byte file with resume on, startBytes 400 and endBytes -1
					// gives from 400 and to 999. The header then reads bytes 400-999/1000,
					// ContentLength is 600 and sentbyte starts at 400. With resume off, the whole
					// file is sent and no Content-Range header is added.
					long from = (enableResume && startBytes > 0) ? startBytes : 0;
					long to = (enableResume && endBytes >= 0) ? endBytes : stream.Length - 1;

					req = (HttpWebRequest)WebRequest.Create(WebDAVConnection.URLEncode(DAVFilePath));
					req.Credentials = myCredentialCache;
					req.Method = "PUT";
					req.ProtocolVersion = System.Net.HttpVersion.Version10;
					req.Headers.Add("Translate","f");
					// 途中からのアップロード
					if (from > 0 || to < stream.Length - 1)
					{
						req.Headers.Add("Content-Range", "bytes " + from + "-" + to + "/" + stream.Length);
						this.sentbyte = from;
					}
					req.ContentLength = to - from + 1;
					// クライアント証明書
					if (policy.ClientCertificate != null)
						req.ClientCertificates.Add(policy.ClientCertificate);
					// プロセルフの接続バージョン
					Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
					Version v = asm.GetName().Version;
					req.UserAgent = "Proself-Client/"+v.ToString();
					// プロキシの設定
					req.Proxy = this.proxy;

					// Locking on the LogManager type serializes log writes from every transfer
					// thread.
					lock(typeof(LogManager))
					{
						log.WriteLog(req);
					}

					request = req.GetRequestStream();
					byte[] buffer = new byte[8192];
					long rest = req.ContentLength;
					stream.Seek(from, SeekOrigin.Begin);
					while (rest > 0)
					{
						if (this.cancel)
						{
							// キャンセル時は送信を中断する
							req.Abort();
							return;
						}
						int readBytes = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, rest));
						// Stops early if the file ends before ContentLength bytes have been read.
						if (readBytes <= 0) break;
						request.Write(buffer, 0, readBytes);
						rest -= readBytes;
						this.sentbyte += readBytes;
					}
					request.Close();
					request = null;

					res = (HttpWebResponse)req.GetResponse();
					lock(typeof(LogManager))
					{
						log.WriteLog(res);
					}
				}
				catch (WebException e)
				{
					// A failure seen after cancel is dropped rather than recorded.
					if (this.cancel) return;
					if (errors == null) errors = new ArrayList();
					// 容量不足は専用の例外で通知する
					if (e.Response != null && ((HttpWebResponse)e.Response).StatusCode == (HttpStatusCode)WebDAVConnection.WebDAVStatusCode.InsufficientStorage)
						errors.Add(new UploadExceptionContainer(srcFile, DAVFilePath, new InsufficientStorageException()));
					else
						errors.Add(new UploadExceptionContainer(srcFile, DAVFilePath, e));
					lock(typeof(LogManager))
					{
						log.WriteLog(e);
					}
				}
				catch (System.Exception e)
				{
					if (this.cancel) return;
					// その他の送受信に起因するすべての例外
					if (errors == null) errors = new ArrayList();
					errors.Add(new UploadExceptionContainer(srcFile, DAVFilePath, e));
					lock(typeof(LogManager))
					{
						log.WriteLog(e);
					}
				}
			}
			finally
			{
				if (request != null)
				{
					try { request.Close(); } catch (Exception) {}
				}
				if (stream != null)
				{
					stream.Close();
				}
				if (res != null)
				{
					res.Close();
				}
			}
		}
	}
}
