/*
 * Base class for transfer threads. It holds the state they share: the running byte count, the
 * cancel flag, the error list and the connection settings. Derived constructors fill these in, and
 * their run loops update them.
 */
using System.Net;
using System.Collections;
using ElriBex.Proself.Connection.Log;

namespace ElriBex.Proself.Connection.Thread
{
	public class FileTransferThread
	{
		/// <summary>
		/// 送受信バイト数バッファ
		/// </summary>
		protected long sentbyte = 0;
		public long SentByte{
			get{ return sentbyte; }
		}
		
		/// <summary>
		/// スレッド
		/// </summary>
		protected System.Threading.Thread thread = null;
		public System.Threading.Thread Thread{
			get { return thread; }
			set { thread = value; }
		}
		
		/// <summary>
		/// キャンセルフラグ。trueにすると処理が終了する。
		/// </summary>
		protected bool cancel = false;
		
		/// <summary>
		/// 処理中に発生してもなおスレッドを処理を継続する例外のインスタンスを保持する配列
		/// </summary>
		protected ArrayList errors = null;
		/// <summary>
		/// Null until the first error is recorded, so callers must check for null before reading
		/// entries.
		/// </summary>
		public ArrayList Errors{
			get
			{
				return errors;
			}
		}
		
		/// <summary>
		/// ログマネージャ
		/// </summary>
		protected LogManager log;
		
		protected bool isProself = false;
		
		/// <summary>
		/// 認証情報
		/// </summary>
		protected NetworkCredential myCredentialCache;
		
		/// <summary>
		/// プロキシ情報
		/// </summary>
		protected WebProxy proxy = null ;
		
		protected CustomCertificatePolicy policy;
	
		public FileTransferThread()
		{
		}
		
		/// <summary>
		/// Only sets the flag; a running loop sees it after its current read.
		/// </summary>
		public void Cancel()
		{
			cancel = true;
		}
	}
}
