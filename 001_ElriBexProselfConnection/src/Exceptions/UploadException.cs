using System;

namespace ElriBex.Proself.Connection.Exceptions
{
	/// <summary>
	/// WebDAVのPUTメソッドに関する例外
	/// </summary>
	public class UploadException : WebDAVMethodException
	{
		/// <summary>
		/// Always reports PUT, the one WebDAV method this exception type covers.
		/// </summary>
		public override string Method
		{
			get { return "PUT"; }
		}

		/// <summary>
		/// 例外メッセージとともにインスタンスを初期化。<br/>
		/// 内部例外情報とともに、ネイティブコードにより生成された例外の情報も設定。
		/// 接続先のURIを設定する。
		/// </summary>
		/// <param name="innerException">内部例外</param>
		/// <param name="message">例外メッセージ</param>
		/// <param name="requestUri">接続先URI</param>
		public UploadException(string requestUri, string message, Exception innerException) : base(requestUri, message, innerException)
		{
		}

		/// <summary>
		/// 新しく定義された例外メッセージとともにインスタンスを初期化。<br/>
		/// ネイティブコード上の例外情報を設定。
		/// </summary>
		/// <param name="message">例外メッセージ</param>
		/// <param name="requestUri">接続先URI</param>
		public UploadException(string requestUri, string message) : base(requestUri, message)
		{
		}


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="requestUri">接続先URI</param>
		public UploadException(string requestUri) : base(requestUri)
		{
		}
	}
}
