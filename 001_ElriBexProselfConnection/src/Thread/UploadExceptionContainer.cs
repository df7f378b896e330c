/*
 * A read-only record that pairs an exception with the source and destination paths of the transfer
 * that raised it, all set by the constructor.
 */
using System;

namespace ElriBex.Proself.Connection.Thread
{
	/// <summary>
	/// UploadExceptionContainer の概要の説明です。
	/// </summary>
	public class UploadExceptionContainer
	{
		private Exception e;

		public Exception Exception{
			get{ return e; }
		}

		private string srcpath;

		public string SrcPath{
			get{ return srcpath; }
		}

		private string dstpath;
		public string DstPath{
			get{ return dstpath; }
		}

		public UploadExceptionContainer(string srcpath, string dstpath, Exception e)
		{
			this.srcpath = srcpath;
			this.dstpath = dstpath;
			this.e = e ;
		}
	}
}
