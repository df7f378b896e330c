/*
 * Holds one entry of the sync list: a FileData name and timestamp plus the scan flags, state code,
 * folder, size and previous timestamp that the inspection classes fill in. State packs a base code
 * (STATE_NORMAL to STATE_DELETE) into its low 16 bits with flag bits above them, so callers mask
 * with 0xffff to read the base code. Clone copies every field.
 */
using System;

namespace ElriBex.Proself.SyncTool.Util.Inspect
{
	/// <summary>
	/// FileData情報に追加情報を付加したクラス
	/// </summary>
	public class FileDataInfo : ICloneable
	{
		// 外部公開用定数
		// 基本的なステータス定義（下位2バイト）
		public static readonly int FILE_UNKNOWN = 0;
		public static readonly int FILE_HEADER = 1;
		/// <summary>
		/// Base codes use the low 16 bits and are compared as plain values.
		/// </summary>
		public const int STATE_NORMAL = 0;
		public const int STATE_UPDATE = 1;
		public const int STATE_DOWNDATE = 2;
		public const int STATE_NEW = 3;
		public const int STATE_DELETE = 4;
		/// <summary>
		/// Flag bits sit above the low 16 bits so they can be OR-ed onto a base code; STATE_UPLOAD
		/// is 0x10000 and STATE_DOWNLOAD is 0x20000.
		/// </summary>
		public const int STATE_UPLOAD = (1<<16);
		public const int STATE_DOWNLOAD = (1<<17);
		/// <summary>
		/// Both direction bits together; for example STATE_UPDATE with this flag is 1|0x30000 =
		/// 0x30001.
		/// </summary>
		public const int STATE_COMPETITION = (STATE_UPLOAD|STATE_DOWNLOAD);
		public const int STATE_FOLDER = (1<<20);

		// 内部変数
		FileData fileData = new FileData();
		bool update;
		bool hasChecked;
		int state;
		bool operateFinished;
		string filePath;
		/// <summary>
		/// The timestamp saved before the latest scan or comparison replaced it.
		/// </summary>
		long oldDateLastModified;
		long size;

		public FileData FileData
		{
			set { fileData = value; }
			get { return fileData; }
		}

		public bool Update
		{
			set { update = value; }
			get { return update; }
		}

		public bool HasChecked
		{
			set { hasChecked = value; }
			get { return hasChecked; }
		}

		public int State
		{
			set { state = value; }
			get { return state; }
		}

		public bool OperateFinished
		{
			set { operateFinished = value; }
			get { return operateFinished; }
		}

		public string FilePath
		{
			set { filePath = value; }
			get { return filePath;}
		}

		public long Size
		{
			set { size = value; }
			get { return size; }

		}
		public long OldDateLastModified
		{
			set { oldDateLastModified = value; }
			get { return oldDateLastModified; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FileDataInfo()
		{
			update = false; 
			hasChecked = false;
			operateFinished = false;
			State = STATE_NORMAL;
		}

		/// <summary>
		/// これのクローンを生成する
		/// </summary>
		/// <returns>生成したクローンを返す</returns>
		public object Clone()
		{
			FileDataInfo fdinfo = new FileDataInfo();	//クローンを生成する
			fdinfo.Update = update;			//各変数をコピーする
			fdinfo.HasChecked = hasChecked;
			fdinfo.State = state;
			fdinfo.OperateFinished = operateFinished;
			fdinfo.FilePath = filePath;
			fdinfo.OldDateLastModified = oldDateLastModified;
			// FileData goes through its own Clone instead of sharing the reference held here.
			fdinfo.FileData = (FileData)this.FileData.Clone();
			fdinfo.Size = size;
			return fdinfo;
		}
	}
}
