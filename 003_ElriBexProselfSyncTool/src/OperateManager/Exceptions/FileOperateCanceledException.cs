/*
 * Exception thrown when a file operation is cancelled; it carries no extra data.
 */
using System;

namespace ElriBex.Proself.SyncTool.OperateManager.Exceptions
{
	/// <summary>
	/// ファイル操作がキャンセルされたときに送出
	/// </summary>
	public class FileOperateCanceledException : Exception
	{
		public FileOperateCanceledException() : base()
		{
		}
	}
}
