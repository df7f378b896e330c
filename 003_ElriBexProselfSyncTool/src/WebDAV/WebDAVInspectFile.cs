/*
 * Runs the same change scan as InspectFile against a WebDAV server instead of the local disk.
 * SearchFile asks the connection for a folder listing, CreateWebDAVFileItemFromHash turns each
 * returned entry's properties into a WebDAVFileItem with a full server path, size, time and folder
 * flag, and each item is then matched against the inherited list and table in the same way as a
 * local file or folder. Progress is reported per listed item, and Cancel makes every later
 * SearchFile call return zero.
 */
using System;
using System.Collections;
using System.Xml;
using System.Web;

using ElriBex.Proself.SyncTool.Util.Inspect;
using ElriBex.Common.Resource;
using ElriBex.Proself.SyncTool.Forms;
using ElriBex.Proself.Connection;
namespace ElriBex.Proself.SyncTool.WebDAV
{
	/// <summary>
	/// FileDataInfoをWebDAVに基づいて受け取るためのヘルパファイル
	/// </summary>
	public class WebDAVFileItem{
		// プロパティ
		public string Path       {get{ return path;}} 
		public long   Size       {get{ return size;}}
		public DateTime Time     {get{ return time;}}
		public bool IsFolder     {get{ return isFolder;}}
		// 内部データ
		string path = "";
		long size = 0;
		DateTime time;
		bool isFolder = false;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WebDAVFileItem(string path, long size, DateTime time, bool isFolder){
			// Values are set only here; the properties expose them read-only.
			this.path = path;
			this.size = size;
			this.time = time;
			this.isFolder = isFolder;
		}
	}

	/// <summary>
	/// WebDAVのタグを分割するためのクラス
	/// </summary>
	public class WebDAVInspectFile : InspectFile{
		// 内部データ
		WebDAVConnection connect = null;			// WebDAV通信オブジェクト
		string serverroot = null;					// サーバーのルートパス
		bool canceled = false;
		DAVSyncProgress progress = null;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WebDAVInspectFile(WebDAVConnection connect, string rootpath, string serverroot, DAVSyncProgress progress){
			this.connect = connect;
			this.serverroot = serverroot;
			this.progress = progress;
		}
		/// <summary>
		/// Sets a flag read at the start of each SearchFile call, so the scan stops descending
		/// while a listing already being processed runs to its end.
		/// </summary>
		public void Cancel(){
			canceled = true;
		}
		/// <summary>
		/// サーバルートパスを取得する
		/// </summary>
		public string ServerRoot{
			get{ return serverroot;}} 
		/// <summary>
		/// 取得したハッシュテーブルから、ファイル情報のArrayListを生成する関数
		/// </summary>
		/// <param name="hash"></param>
		/// <param name="thispath"></param>
		/// <returns></returns>
		public ArrayList CreateWebDAVFileItemFromHash(Hashtable hash, string thispath)
		{
			ArrayList ret = new ArrayList();
			// Keys are copied to an array before the loop; each key is an entry path and its value
			// an array of XmlNode elements whose prop children are read below.
			string[] key = new string[hash.Count];
			hash.Keys.CopyTo(key, 0);
			foreach(string infopath in key){
				string path = "";
				DateTime lastmod = new DateTime();
				DateTime syncdate = DateTime.MinValue;
				long size = -1;
				bool isFolder = false;
				 foreach(XmlNode node in (XmlNode[])hash[infopath]){
					 // Only non-empty prop elements are read; properties that never appear leave
					 // lastmod at the DateTime default, syncdate at MinValue and size at -1.
					 if(node.LocalName != "prop" ||  !node.HasChildNodes) continue;
					 foreach(XmlNode propnode in node.ChildNodes){
						 if( propnode.LocalName == "getlastmodified" ){
							lastmod = DateTime.Parse(propnode.InnerText);
						 }
						if( propnode.LocalName == "SyncDate" ){
							syncdate = DateTime.Parse(propnode.InnerText);
						}
						if( propnode.LocalName == "resourcetype" ){
							// A resourcetype whose first child is collection marks a folder.
							if(propnode.HasChildNodes && propnode.FirstChild.LocalName=="collection"){
								isFolder=true;
							}else{
								isFolder=false;
							}
						}
						if( propnode.LocalName == "getcontentlength" ){
							// Parsed as an unsigned number and cast to long.
							size = (long)UInt64.Parse(propnode.InnerText);
						}
					}
				}
				DateTime timestamp = DateTime.MinValue;
				// Paths the connection reports as Proself use getlastmodified; others prefer the
				// SyncDate property when present and fall back to getlastmodified.
				if(connect.IsProself(thispath)){
					timestamp = lastmod;
				}else{
					if(syncdate != DateTime.MinValue){
						timestamp = syncdate;
					}else{
						timestamp = lastmod;
					}
				}
				// The key's first character is dropped and the rest URL-decoded before serverroot
				// is prepended; with serverroot /srv/, the key /docs/a%20b.txt becomes /srv/docs/a
				// b.txt.
				path = infopath.Substring(1);
				path = HttpUtility.UrlDecode(path);
				if(isFolder){
					// Folders get size -1 whatever getcontentlength said.
					ret.Add( new WebDAVFileItem(serverroot+path, -1, timestamp, true) );
				}else{
					ret.Add( new WebDAVFileItem(serverroot+path, size, timestamp, false) );
				}
			}
			return ret;
		}
	
		protected override int SearchFile(string path, string basepath)
		{
			int count=0;
			// A cancelled scan returns 0 at each level, so the rest of the tree is skipped.
			if(canceled) return 0;
			if(basepath == null){
				basepath = path;
			}

			// まずサーバから一覧を受け取る
			Hashtable files = connect.GetFileList(WebDAVConnection.RemoveLastSlash(path), serverroot);

			// 受け取ったハッシュテーブルのFileDataInfoのArrayListに変換する
			ArrayList fileList = CreateWebDAVFileItemFromHash(files, WebDAVConnection.RemoveLastSlash(path));

			// 以下は基底関数と同一
			progress.AddListupFiles(fileList.Count);
			foreach(WebDAVFileItem item in fileList){
				progress.SetListupFiles();
				//ファイル名をfilenameに格納する
				string filename = item.Path;
				// The name is the item path with the root path cut off and any trailing slash
				// removed, so a folder name looks the same with or without the slash the server
				// returns.
				filename = filename.Substring(basepath.Length);		// basepath のサーバーパスをそのまま使う
				if(filename.EndsWith("/")){
					filename = filename.Substring(0, filename.Length-1);
				}
				// Server paths already use /, so only a name with no slash at all gets the leading
				// slash.
				if(filename.IndexOf("/")==-1){
					filename = @"/"+filename;
				}else{
					filename = filename.Replace("\\", "/");										// WebDAVサポートのため
				}

				//作成日時を取得する
				if(item.IsFolder){																// フォルダの場合
					if (FileUpDateTable.Contains(filename.ToUpper())){
						int index = (int)FileUpDateTable[filename.ToUpper()];
						FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[index];
						fileDataInfo.HasChecked = true;
					}else{
						FileDataInfo fileDataInfo = new FileDataInfo();
						fileDataInfo.FileData.FileName = filename;
						fileDataInfo.FileData.DateLastModified = item.Time.ToFileTime();
						fileDataInfo.HasChecked = true;
						fileDataInfo.Update = true;
						fileDataInfo.State = FileDataInfo.STATE_FOLDER|FileDataInfo.STATE_NEW;
						//ディレクトリ名を登録
						fileDataInfo.FilePath = item.Path.Substring(0, item.Path.LastIndexOf("/")+1);
						fileDataInfo.Size = -1;
						count++;
						int index = FileUpDate.Count;
						FileUpDate.Add(fileDataInfo);
						FileUpDateTable.Add(filename.ToUpper(), index);
						}
					// Each folder, known or new, is scanned right after it is registered, so items
					// are visited in listing order rather than files first.
					count += SearchFile(item.Path, basepath);
				}else{																			// ファイルの場合
					if(FileUpDateTable.Contains(filename.ToUpper())){	// 元々の情報にある場合のチェック
						//修正したフラグを立てる
						int index = (int)FileUpDateTable[filename.ToUpper()];
						FileDataInfo fileDataInfo = (FileDataInfo)FileUpDate[index];
						fileDataInfo.HasChecked = true;
						//作成日付を比較して更新対象か決める
						long timefile = item.Time.ToFileTime();							// 輸送用のDateLastModifiedに変換　（ただし、実際の日時とは異なる）
						long timedata = fileDataInfo.FileData.DateLastModified;
						// The same three-second window on 100 ns ticks as the local scan.
						if(timedata + 3000*10000 < timefile){							// ファイルシステムに記録された日時を比較して書き込み条件などをチェックする
							// アップロード（または上書き）が必要
							fileDataInfo.Update = true;
							fileDataInfo.State = FileDataInfo.STATE_UPDATE;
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
						fileDataInfo.Size = item.Size;
						fileDataInfo.FilePath = item.Path.Substring(0, item.Path.LastIndexOf("/")+1);
						if(fileDataInfo.Update){
							count++;
						}
					}else{										//元々の情報に無かった場合
						//ステータ情報:新規追加ファイルでフラグを立てる
						FileDataInfo fileDataInfo = new FileDataInfo();
						fileDataInfo.FileData.FileName = filename;
						fileDataInfo.FileData.DateLastModified = item.Time.ToFileTime();
						fileDataInfo.HasChecked = true;
						fileDataInfo.Update = true;
						fileDataInfo.State = FileDataInfo.STATE_NEW;
						//ディレクトリ名を登録
						fileDataInfo.FilePath = item.Path.Substring(0, item.Path.LastIndexOf("/")+1);
						fileDataInfo.Size = item.Size;
						count++;
						int index = FileUpDate.Count;
						FileUpDate.Add(fileDataInfo);
						FileUpDateTable.Add(filename.ToUpper(), index);
					}
				}
			}
			return count;
		}
	}
}
