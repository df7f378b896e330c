/*
 * Tracks the state of a synchronized tree as a list of FileDataInfo entries plus a table from
 * upper-cased name to list index, so lookups ignore case. ReadSyncInfo loads the list saved by the
 * last run, CheckSyncInfo rescans the tree through SearchFile and marks entries as new, updated,
 * downdated or deleted, and WriteSyncInfo saves names and timestamps for the next run.
 * CompareSyncInfo is called on one side's list with the other side's list to mark entries changed
 * on both sides as conflicts. Subclasses replace the protected SearchFile to scan another source
 * with the same list and table.
 */
using System;
using System.IO;
using System.Collections;

namespace ElriBex.Proself.SyncTool.Util.Inspect
{
	/// <summary>
	/// ファイルの更新状態を検査するクラス
	/// </summary>
	public class InspectFile
	{
		//FileUpDateの更新されたものだけを配列に格納して返すプロパティ
		public ArrayList ModifiedItems
		{
			// Builds a fresh list on every read, in list order, holding only entries whose Update
			// flag is set.
			get{
				ArrayList arrayList = new ArrayList();
				for(int i=0;i<FileUpDate.Count;i++){
					if(((FileDataInfo)FileUpDate[i]).Update){
						arrayList.Add(FileUpDate[i]);
					}
				}
				return arrayList;
			}
		}
		
		//フィールド:ファイルリスト
		protected ArrayList FileUpDate = new ArrayList();

		//フィールド:ファイルのインデックスをスペルから探すためのテーブル
		protected Hashtable FileUpDateTable = new Hashtable();
		
		//フィールド:ファイル走査用のカウンタ
		protected int pos = 0;

		//コンストラクタ
		public InspectFile()
		{
		}
		
		/// <summary>
		/// 前回の同期情報を読み出す
		/// </summary>
		/// <param name="FileName"></param>
		/// <returns></returns>
		public bool ReadSyncInfo( string FileName )
		{
			// ファイルリストを初期化する
			FileUpDate.Clear();
			// Both collections are cleared together so that table values always match positions in
			// the list.
			FileUpDateTable.Clear();

			FileStream fileStream = null;
			try{
				/* ファイルオープン処理 */
				if(!File.Exists(FileName)){
					// A missing file returns false with the lists left empty, so every entry the
					// next scan finds counts as new.
					return false;
				}
				fileStream = new FileStream(FileName, FileMode.Open,FileAccess.Read,FileShare.Read);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				// 内容の読み込み
				int num = 0;
				// Each record is a length-prefixed string from ReadString followed by an Int64
				// timestamp, in the order WriteSyncInfo writes them; reading stops once PeekChar
				// reports the end of the stream.
				while(binaryReader.PeekChar()!=-1){
					FileDataInfo fileDataInfo = new FileDataInfo();
					fileDataInfo.FileData.FileName = binaryReader.ReadString();
					fileDataInfo.FileData.DateLastModified = binaryReader.ReadInt64();
					FileUpDate.Add(fileDataInfo);
					// Hashtable.Add throws on a name that repeats ignoring case, which the catch
					// turns into a false result with the entries read so far kept.
					FileUpDateTable.Add(fileDataInfo.FileData.FileName.ToUpper(), num);
					num++;
				}
				/* ファイルクローズ処理 */
				binaryReader.Close();
				fileStream.Close();
			}catch(Exception e){
				System.Console.Write(e.Message);
				return false;
			}finally{
				if(fileStream != null) fileStream.Close();
			}
			return true;
		}

		/// <summary>
		/// 今回の同期情報を書き込む
		/// </summary>
		/// <param name="FileName"></param>
		/// <returns></returns>
		public bool WriteSyncInfo( string FileName )
		{
			// An empty list returns true without touching the file, so a previous sync file stays
			// as it was.
			if(FileUpDate.Count>0){
				FileStream fileStream = null;
				try{
					// ファイルオープン処理
					fileStream = new FileStream(FileName, FileMode.Create);
					BinaryWriter binaryWriter = new BinaryWriter(fileStream);
					// ファイル情報の書き込み
					for(int i=0; i<FileUpDate.Count; i++){
						// Masking with 0xffff drops the folder and direction bits, so deleted
						// entries are left out whatever flags they carry, while a new folder
						// (0x100003) is still written.
						if( (((FileDataInfo)FileUpDate[i]).State & 0xffff) != FileDataInfo.STATE_DELETE ){
							binaryWriter.Write(((FileDataInfo)FileUpDate[i]).FileData.FileName);
							binaryWriter.Write(((FileDataInfo)FileUpDate[i]).FileData.DateLastModified);
						}
					}
					// ファイルクローズ処理
					binaryWriter.Close();
					fileStream.Close();
				}catch(Exception e){
					System.Console.Write(e.Message);
					return false;
				}finally{
					if(fileStream != null) fileStream.Close();
				}
			}else{
				return true;
			}
			return true;
		}

		/// <summary>
		/// /以下を検索する
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public int SearchFile(string path)
		{
			// Starts a scan with the root as its own base path.
			return SearchFile(path, null);
		}

		/// <summary>
		/// 指定したフォルダ内の指定したファイルを検索する
		/// </summary>
		/// <param name="path">起点になるパス</param>
		/// <returns>更新対象のファイル数</returns>
		protected virtual int SearchFile(string path, string basepath)
		{
			int count=0;

			// The base path is fixed at the first call and passed down unchanged, so every name is
			// relative to the scan root.
			if(basepath == null){
				basepath = path;
			}

			// まずフォルダ直下を検索する
			string[] fileList;
			fileList = Directory.GetFiles(path, "*.*");
			foreach(string file in fileList){
				//ファイル名をfilenameに格納する
				string filename = file;
				// Turns the full path into a slash-separated name relative to the root; with base
				// C:\sync, C:\sync\sub\a.txt becomes \sub\a.txt and then /sub/a.txt, while a base
				// ending in a separator gives a.txt, which gets the leading slash added.
				filename = filename.Substring(basepath.Length);
				if(filename.IndexOf(Path.DirectorySeparatorChar)==-1){
					filename = @"/"+filename;
				}else{
					filename = filename.Replace("\\", "/");	// WebDAVサポートのため
				}
				//作成日時を取得する
				FileInfo fileInfo = new FileInfo(file);

				// 以下状態チェック
				if(FileUpDateTable.Contains(filename.ToUpper())){	// 元々の情報にある場合のチェック
					//修正したフラグを立てる
					int index = (int)FileUpDateTable[filename.ToUpper()];
					FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[index];
					fileDataInfo.HasChecked = true;
					//作成日付を比較して更新対象か決める
					long timefile = fileInfo.LastWriteTime.ToFileTime();			// 輸送用のDateLastModifiedに変換　（ただし、実際の日時とは異なる）
					long timedata = fileDataInfo.FileData.DateLastModified;
					// ToFileTime gives 100 ns ticks, so 3000*10000 is 30,000,000 ticks, three
					// seconds; a file newer by more than that is an update, older by more is a
					// downdate, and a difference within the window leaves Update and State as they
					// were.
					if(timedata + 3000*10000 < timefile){							// ファイルシステムに記録された日時を比較して書き込み条件などをチェックする
						// アップロード（または上書き）が必要
						fileDataInfo.Update = true;
						fileDataInfo.State = FileDataInfo.STATE_UPDATE;
						// The saved time moves to OldDateLastModified and the current time
						// replaces it, so a later WriteSyncInfo stores the new time.
						fileDataInfo.OldDateLastModified = timedata;
						fileDataInfo.FileData.DateLastModified = timefile;
					}else if(timedata - 3000*10000 > timefile){
						// ダウンロード（または上書き）が必要
						fileDataInfo.Update = true;
						fileDataInfo.State = FileDataInfo.STATE_DOWNDATE;
						fileDataInfo.OldDateLastModified = timedata;
						fileDataInfo.FileData.DateLastModified = timefile;
						}
					//ディレクトリ名を登録
					fileDataInfo.FilePath = Path.GetDirectoryName(file);
					fileDataInfo.Size = fileInfo.Length;

					// Only changed known files add to the count; unchanged ones are just marked
					// seen.
					if(fileDataInfo.Update){
						count++;
					}
				}else{										//元々の情報に無かった場合
					//ステータ情報:新規追加ファイルでフラグを立てる
					FileDataInfo fileDataInfo = new FileDataInfo();
					fileDataInfo.FileData.FileName = filename;
					fileDataInfo.FileData.DateLastModified = fileInfo.LastWriteTime.ToFileTime();
					fileDataInfo.HasChecked = true;
					fileDataInfo.Update = true;
					fileDataInfo.State = FileDataInfo.STATE_NEW;
					//ディレクトリ名を登録
					fileDataInfo.FilePath = Path.GetDirectoryName(file);
					fileDataInfo.Size = fileInfo.Length;
					count++;
					// The index is taken before the Add so the table value points at the new
					// element.
					int index = FileUpDate.Count;
					FileUpDate.Add(fileDataInfo);
					FileUpDateTable.Add(filename.ToUpper(), index);
				}
			}

			// 次にフォルダを検索し、各フォルダで下位を再帰的に検索する
			string[] dirList;
			// Folders are handled after all files at this level, each registered before its own
			// contents are scanned.
			dirList = Directory.GetDirectories(path);
			foreach(string dir in dirList){
				//ディレクトリ名をfilenameに格納する
				string filename = dir;
				filename = filename.Substring(basepath.Length);
				if(filename.IndexOf(Path.DirectorySeparatorChar)==-1){
					filename = @"/"+filename;
				}else{
					filename = filename.Replace("\\", "/");	// WebDAVサポートのため
				}
				//作成日時を取得する
				FileInfo fileInfo = new FileInfo(dir);
				//ディレクトリ情報を格納（新規/修正なし/削除）
				if(FileUpDateTable.Contains(filename.ToUpper())){	// 元々の情報にある場合のチェック
					//修正したフラグを立てる
					int index = (int)FileUpDateTable[filename.ToUpper()];
					FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[index];
					// A known folder is only marked seen; folders get no time comparison, so a
					// known one never counts as updated.
					fileDataInfo.HasChecked = true;
				}else{										//元々の情報に無かった場合
					//新規追加ディレクトリでフラグを立てる
					FileDataInfo fileDataInfo = new FileDataInfo();
					fileDataInfo.FileData.FileName = filename;
					fileDataInfo.FileData.DateLastModified = fileInfo.LastWriteTime.ToFileTime();
					fileDataInfo.HasChecked = true;
					fileDataInfo.Update = true;
					fileDataInfo.State = FileDataInfo.STATE_FOLDER|FileDataInfo.STATE_NEW;
					//ディレクトリ名を登録
					fileDataInfo.FilePath = Path.GetDirectoryName(dir);
					// New folders carry size -1 and the STATE_FOLDER bit on top of STATE_NEW.
					fileDataInfo.Size = -1;
					count++;
					int index = FileUpDate.Count;
					FileUpDate.Add(fileDataInfo);
					FileUpDateTable.Add(filename.ToUpper(), index);
				}

				//再帰的に検索
				count += SearchFile(dir, basepath);
			}
			return count;
		}

		/// <summary>
		/// 更新対象を探す
		/// </summary>
		/// <param name="path">起点になるパス</param>
		/// <param name="IsAllUpdate">全更新対象</param>
		/// <returns></returns>
		public int CheckSyncInfo( string path, bool IsAllUpdate)
		{
			// Every HasChecked is cleared first so that after the scan any entry still unseen is
			// one that no longer exists in the tree.
			int count;
			// 初期化
			for(int i=0; i<FileUpDate.Count; i++){
				((FileDataInfo)FileUpDate[i]).HasChecked = false;
			}
			count = SearchFile(path);

			if ( count >= 0 ){
				for(int i=0; i<FileUpDate.Count; i++){
					FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[i];
					if(!fileDataInfo.HasChecked){
						// 元にあって、今無いので削除する
						fileDataInfo.Update = true;
						// A deleted entry gets plain STATE_DELETE and a zero timestamp, and is
						// counted on top of what the scan returned; WriteSyncInfo then leaves it
						// out.
						fileDataInfo.State = FileDataInfo.STATE_DELETE;
						fileDataInfo.FileData.DateLastModified = 0;
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// 削除状態を書き込む（過去の記録を残す場合は使わない）
		/// </summary>
		/// <param name="fileDataInfo"></param>
		/// <returns></returns>
		public bool UpdateSyncInfo( FileDataInfo fileDataInfo )
		{
			// Finds the stored entry by name ignoring case and copies the given timestamp and
			// state into it; returns false for null or an unknown name.
			if(fileDataInfo == null){
				return false;
			}
			if(FileUpDateTable.Contains(fileDataInfo.FileData.FileName.ToUpper())){
				int i = (int)FileUpDateTable[fileDataInfo.FileData.FileName.ToUpper()];
				((FileDataInfo)FileUpDate[i]).FileData.DateLastModified = fileDataInfo.FileData.DateLastModified;
				((FileDataInfo)FileUpDate[i]).State = fileDataInfo.State;
				return true;
			}else{
				return false;
			}
		}

		/// <summary>
		/// 先番の同期情報と比較して、競合を検出する
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareSyncInfo( InspectFile other )
		{
			// Counts every entry flagged for update, whether or not the other list knows its name.
			int result = 0;
			for(int i=0; i<FileUpDate.Count; i++){
				FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[i];
				if(fileDataInfo.Update == false){
					continue;
				}else{
					// ターゲット（サーバーにある）ファイルリストから検索する
					FileDataInfo temp = other.GetFileUpDate(fileDataInfo.FileData.FileName);
					if(temp!=null){
						fileDataInfo.OldDateLastModified = temp.FileData.DateLastModified;
						// Exact comparisons skip folder entries, whose STATE_FOLDER bit makes them
						// unequal to any plain code.
						if((fileDataInfo.State == FileDataInfo.STATE_UPDATE)	// フォルダ情報は見ない
							||(fileDataInfo.State == FileDataInfo.STATE_DOWNDATE)
								||(fileDataInfo.State == FileDataInfo.STATE_NEW)){
							if(temp.State!=FileDataInfo.STATE_NORMAL){			// サーバーに前回から変更があるかどうかを見る
								// If the other side also changed the entry since the last sync,
								// both direction bits are added; STATE_UPDATE becomes 0x30001.
								fileDataInfo.State = fileDataInfo.State | FileDataInfo.STATE_COMPETITION;
							}
						}else if(fileDataInfo.State == FileDataInfo.STATE_DELETE){
							// For a deleted entry the folder recorded by the other side is copied
							// in.
							fileDataInfo.FilePath = temp.FilePath;				// 削除できなかったファイルの場所は、相手から聞き出してサーバ、クライアントのうちフラグの立っていない方に格納する
						}
					}
					result += 1;
				}
			}
			return result;
		}

		/// <summary>
		/// ファイルリストの新規ファイルを追加する
		/// </summary>
		/// <param name="fileDataInfo"></param>
		/// <returns></returns>
		public bool AppendFileUpDate( FileDataInfo fileDataInfo )
		{
			if(fileDataInfo == null){
				return false;
			}
			// Refuses null and names already present ignoring case, so the table never holds
			// duplicates.
			if(FileUpDateTable.Contains(fileDataInfo.FileData.FileName.ToUpper())){
				return false;
			}else{
				int index = FileUpDate.Count;
				FileUpDate.Add(fileDataInfo);
				FileUpDateTable.Add(fileDataInfo.FileData.FileName.ToUpper(), index);
			}
			return true;
		}

		/// <summary>
		/// 新規ファイルをTableから参照する
		/// </summary>
		/// <param name="FileName"></param>
		/// <returns></returns>
		public FileDataInfo GetFileUpDate( string FileName )
		{
			// Returns null when the name, compared ignoring case, is not in the table.
			if(FileUpDateTable.Contains(FileName.ToUpper())){
				int index = (int)FileUpDateTable[FileName.ToUpper()];
				return (FileDataInfo)FileUpDate[index];
			}
			return null;
		}

		/// <summary>
		/// アップデートフラグを設定する
		/// </summary>
		/// <param name="flag"></param>
		public void SetUpDateFileFlag( bool flag )
		{
			((FileDataInfo)FileUpDate[pos]).Update = flag;
		}

		/// <summary>
		/// アップデートフラグを全てクリアする
		/// </summary>
		public void ClearUpDateFileFlag()
		{
			// Resets every entry to an unflagged STATE_NORMAL.
			for(int i=0; i<FileUpDate.Count; i++){
				((FileDataInfo)FileUpDate[i]).Update = false;
				((FileDataInfo)FileUpDate[i]).State = FileDataInfo.STATE_NORMAL;
			}
		}
	}
}
