/*
 * A ConnectFailureException subtype with only a parameterless constructor, so callers can catch
 * timeouts on their own.
 */
namespace ElriBex.Proself.Connection.Exceptions
{
	/// <summary>
	/// 接続にしばらく失敗した後に送出。接続リトライの余地有り。
	/// </summary>
	public class ConnectionTimeOutException : ConnectFailureException
	{
		public ConnectionTimeOutException() : base()
		{
		}
	}
}
