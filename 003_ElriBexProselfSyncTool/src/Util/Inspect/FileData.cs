using System;

namespace ElriBex.Proself.SyncTool.Util.Inspect
{
	/// <summary>
	/// ファイルデータクラス
	/// </summary>
	public class FileData : ICloneable
	{
		private String fileName;
		/// <summary>
		/// The modification time is a raw long whose unit is defined by the code that sets it.
		/// </summary>
		private long dateLastModified;
		/// <summary>
		/// FileName
		/// </summary>
		public String FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}
		/// <summary>
		/// DateLastModified
		/// </summary>
		public long DateLastModified
		{
			get
			{
				return dateLastModified;
			}
			set
			{
				dateLastModified = value;
			}
		}

		/// <summary>
		/// FileData コンストラクタ
		/// </summary>
		public FileData()
		{
		}

		/// <summary>
		/// クローンを返す
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Both fields are a string and a long, so this copy shares no state that can be
			// changed.
			FileData file = new FileData();
			file.FileName = fileName;
			file.DateLastModified = dateLastModified;
			
			return file;
		}
	}
}
