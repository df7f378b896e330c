/*
 * Synchronizes a local folder with a WebDAV server folder in two phases, each on its own worker
 * thread. ListUp loads the saved sync info for both trees, creates any missing server collections,
 * and compares each side against the other. It gathers changed items into modifiedItems with
 * change-side flags, and totals their bytes and file count. Start runs ListUp, pumps UI messages
 * until it ends or the progress dialog is cancelled, then starts Run. Run sends each item to an
 * upload, download, delete or backup helper; these share the connection, the progress dialog and a
 * cache of server folders known to exist. Finally Run writes the sync info and raises SyncFinshed.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using ElriBex.Common;
using ElriBex.Common.Resource;
using ElriBex.Proself.Connection;
using ElriBex.Proself.Connection.Thread;
using ElriBex.Proself.Connection.Exceptions;
using ElriBex.Proself.SyncTool.Forms;
using ElriBex.Proself.SyncTool.Util;
using ElriBex.Proself.SyncTool.Util.Inspect;
using ElriBex.Proself.SyncTool.WebDAV;
using ElriBex.Proself.SyncTool.OperateManager.Exceptions;

namespace ElriBex.Proself.SyncTool.OperateManager
{
	public class FileSyncManager
	{
		#region フィールド
		/// <summary>
		/// Run joins item names straight onto these roots, so each root needs a trailing slash:
		/// "C:/w/" plus "d/f.txt" gives "C:/w/d/f.txt".
		/// </summary>
		private string localpath = null;
		private string serverpath = null;
		/// <summary>
		/// The four temp and trash paths are set only by GetBackupPath in backup mode and stay null
		/// otherwise.
		/// </summary>
		private string tempPath = null;
		private string tempRootPath = null;
		private string trashPath = null;
		private string trashRootPath = null;
		private const string BACKUP = "Backup";
		private const string TEMP = "Temp";
		private const string TRASH = "Trash";
		private const string SYNCDATE = "SyncDate";
		private const string PROPERTY_NAMESPACE = "http://www.syncvendor.example/proself/";
		/// <summary>
		/// FileDataInfo.State keeps the operation code in the low 16 bits and flags above them. For
		/// example, a deletion flagged on the local side is 0x10000 | 4 = 0x10004.
		/// </summary>
		private const int OPERATE_MASK = 0xFFFF;
		private const int OPERATE_MODIFIED = 1;
		private const int OPERATE_CREATED = 2;
		private const int OPERATE_RENAMED = 3;
		private const int OPERATE_DELETED = 4;
		private const int LOCAL_CHANGED = 0x10000;
		private const int SERVER_CHANGED = 0x20000;
		private const int BOTH_CHANGED = LOCAL_CHANGED | SERVER_CHANGED;
		/// <summary>
		/// Marks folder items. ListUp leaves them out of the byte and file totals, and helpers
		/// create folders instead of transferring them.
		/// </summary>
		private const int STATE_COLLECTION = 0x100000;
		/// <summary>
		/// Server temp paths that wait to be moved into the backup tree; an "@" prefix marks a
		/// folder entry. UploadSub in backup mode, FileOperateBackup and
		/// FileOperateBackupLocalDelete add to it, and FileOperateCopyBackup drains it.
		/// </summary>
		private ArrayList backupMoveList = new ArrayList();
		public ArrayList backupPathList = new ArrayList();
		private string syncinfo = null;
		private string serverroot = null;
		private DAVSyncProgress progress = null;
		private WebDAVConnection connect = null;
		/// <summary>
		/// When true, ListUp closes the dialog and raises SyncFinshed itself, because no Run will
		/// follow.
		/// </summary>
		private bool closeProgress = false;
		[NonSerialized()]
		private Thread thread = null;
		private long totalBytes = 0L;
		private int totalFiles = 0;
		private ArrayList modifiedItems = null;
		private InspectFile localfile = null;
		private WebDAVInspectFile serverfile = null;
		/// <summary>
		/// Set by ListUp when the server tree can't be read or listing throws; Start then skips
		/// Run.
		/// </summary>
		private bool erroronlistup = false;
		private bool isSilent = false;
		private bool isBackUpMode = false;
		private bool isRemoveMode = false;
		/// <summary>
		/// Conform means ask the user for each item. If the user ticks the "same operation" option
		/// in the dialog, the choice replaces the field for the rest of the run.
		/// </summary>
		private FileOperate ConflictOperationUpload = FileOperate.Conform;
		private FileOperate DeleteOperationDownload = FileOperate.Conform;
		private FileOperate DeleteOperationUpload = FileOperate.Conform;
		private event EventHandler syncFinished;
		private event EventHandler listupFinished;
		/// <summary>
		/// Server folder paths, with trailing slash, that are known to exist, so repeated existence
		/// requests are skipped.
		/// </summary>
		private Hashtable existFolderCache = new Hashtable();
		#endregion
		#region プロパティ
		public Thread Thread
		{
			get { return thread; }
		}
		public ArrayList ModifiedItems
		{
			get { return modifiedItems; }
		}
		#endregion
		#region イベント
		public event EventHandler SyncFinshed
		{
			add { syncFinished += value; }
			remove { syncFinished -= value; }
		}
		public event EventHandler ListupFinshed
		{
			add { listupFinished += value; }
			remove { listupFinished -= value; }
		}
		#endregion
		/// <summary>
		/// Leaves all three decisions at Conform, so every conflict and deletion is confirmed by
		/// dialog.
		/// </summary>
		public FileSyncManager(string localpath, string serverpath, string serverroot, string syncinfo, 
			WebDAVConnection connect, bool isSilent, bool isBackUpMode, bool isRemoveMode)
			: this(localpath, serverpath, serverroot, syncinfo, connect, isSilent, isBackUpMode, isRemoveMode, FileOperate.Conform, FileOperate.Conform, FileOperate.Conform) { }

		public FileSyncManager(string localpath, string serverpath, string serverroot, string syncinfo, 
			WebDAVConnection connect, bool isSilent, bool isBackUpMode, bool isRemoveMode, 
			FileOperate ConflictOperationUpload, FileOperate DeleteOperationDownload, FileOperate DeleteOperationUpload)
		{
			this.localpath = localpath.Replace("\\", "/");
			this.serverpath = serverpath.Replace("\\", "/");
			this.serverroot = serverroot;
			this.syncinfo = syncinfo;
			this.isSilent = isSilent;
			this.isBackUpMode = isBackUpMode;
			this.isRemoveMode = isRemoveMode;
			this.ConflictOperationUpload = ConflictOperationUpload;
			this.DeleteOperationDownload = DeleteOperationDownload;
			this.DeleteOperationUpload = DeleteOperationUpload;
			this.connect = connect;
			// The dialog is created even in silent mode, because every cancel check reads its
			// DialogResult.
			progress = new DAVSyncProgress();
			if (!isSilent)
				progress.Show();
		}
		/// <summary>
		/// Runs on the caller's UI thread; DoEvents keeps the dialog able to take a Cancel click.
		/// Returns null on cancel or on a listing error, and otherwise the Run thread.
		/// </summary>
		public Thread Start()
		{
			Thread listupThread = Sync(false);	
			while (listupThread.IsAlive)
			{
				Thread.Sleep(100);
				Application.DoEvents();
				if (progress.DialogResult == DialogResult.Cancel)
				{
					// Cancel asks the server listing to stop, and Join waits for ListUp to return
					// before the dialog is closed.
					if (serverfile != null)
						serverfile.Cancel();
					listupThread.Join();
					progress.Close();
					if (this.syncFinished != null)
						this.syncFinished(this, new System.EventArgs());
					Form1.Result = 1;	//キャンセル
					return null;
				}
			}
			if (erroronlistup)
			{
				progress.Close();
				if (this.syncFinished != null)
					this.syncFinished(this, new System.EventArgs());
				return null;
			}
			// The Run thread copies the caller's UI culture so resource messages show in the same
			// language.
			listupThread = new Thread(new ThreadStart(this.Run));
			listupThread.Name = "FileSyncManager";
			listupThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			listupThread.Start();
			thread = listupThread;
			return listupThread;
		}

		/// <summary>
		/// Starts only the listing phase. Callers that want the listing alone pass true so that
		/// ListUp finishes the dialog.
		/// </summary>
		public Thread Sync(bool closeProgress)
		{
			this.closeProgress = closeProgress;
			Thread thread = new Thread(new ThreadStart(this.ListUp));
			thread.Name = "FileSyncManager";
			thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
			thread.Start();
			this.thread = thread;
			return thread;
		}

		/// <summary>
		/// WebDAV Connectionがくじけてしまう不具合に遭遇した時のリトライを考慮し、
		/// 戻り値で失敗を返却する
		/// </summary>
		/// <param name="srcpath"></param>
		/// <param name="dstpath"></param>
		/// <returns></returns>
		private bool UploadSub(string srcpath, string dstpath)
		{
			// Each pass makes sure the parent folder exists, uploads on a background thread and
			// polls every 100 ms for cancel. On insufficient storage it shows a message and
			// throws. On HTTP 409 Conflict it rebuilds the parent folders and retries once (rty).
			// On any other error it asks Yes/No: No cancels the whole run, Yes gives up this file
			// with result false.
			bool result = false;
			bool rty = false;
			while (true)
			{
				// Keeps everything up to and including the last slash, e.g. "/dav/a/b.txt" gives
				// "/dav/a/".
				string baseDstPath = dstpath.Substring(0, dstpath.LastIndexOf("/") + 1);
				if (!existFolderCache.Contains(baseDstPath))
				{
					if (connect.FileExsists(baseDstPath))
					{
						existFolderCache[baseDstPath] = true;
					}
					else
					{
						// Walks down from serverroot, so dstpath must start with it. For example,
						// with serverroot "/dav/" and base "/dav/x/y/", arr is {"x","y",""}, and
						// the loop creates "/dav/x/" then "/dav/x/y/". Failures are ignored here;
						// the upload reports them.
						string sPath = baseDstPath.Substring(serverroot.Length);
						string[] arr = sPath.Split('/');
						string curPath = serverroot;
						for (int i = 0; i < arr.Length - 1; i++)
						{
							try
							{
								curPath = curPath + arr[i] + "/";
								if (!existFolderCache.Contains(curPath))
								{
									if(!connect.FileExsists(curPath))
										connect.FileMakeDirectory(curPath);
									existFolderCache[curPath] = true;
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}

				UploadThread uploadThread = connect.FileUpload(srcpath, dstpath, 0, false);
				progress.SetThread(uploadThread);
				while (uploadThread.Thread.IsAlive)
				{
					Thread.Sleep(100);
					if (progress.DialogResult == DialogResult.Cancel)
					{
						uploadThread.Cancel();
						uploadThread.Thread.Join();
						throw new FileOperateCanceledException();
					}
				}
				// Checked again after the thread ends, since Cancel can be pressed between the
				// last poll and thread exit.
				if (progress.DialogResult == DialogResult.Cancel)
					throw new FileOperateCanceledException();
				if (uploadThread.Errors == null)
				{
					result = true;
					break;
				}
				// Only the first recorded error decides what happens next.
				UploadExceptionContainer container = (UploadExceptionContainer)uploadThread.Errors[0];
				if (container.Exception is InsufficientStorageException)
				{
					MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager), 1),
						container.SrcPath, container.Exception.Message), ResourceMessage.GetMessage(typeof(FileSyncManager) , 2), MessageBoxButtons.OK, MessageBoxIcon.Error);
					throw new InsufficientStorageException();
				}
				//リトライする
				if (!rty && container.Exception is WebException && ((WebException)container.Exception).Response != null &&
					((HttpWebResponse)((WebException)container.Exception).Response).StatusCode == HttpStatusCode.Conflict)
				{
					// Length - 1 drops the file name segment. Existence is checked without the
					// cache, so folders are recreated even where the cache says they exist.
					string parent = dstpath.Substring(serverroot.Length);
					string[] arr = parent.Split('/');
					string curPath = serverroot;
					for (int i = 0; i < arr.Length - 1; i++)
					{
						try
						{
							curPath = curPath + arr[i] + "/";
							if (!connect.FileExsists(curPath))
								connect.FileMakeDirectory(curPath);
						}
						catch (Exception)
						{
						}
					}
					rty = true;
					continue;
				}
				if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager), 3), container.SrcPath, container.Exception.Message),
					ResourceMessage.GetMessage(typeof(FileSyncManager), 4), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
					throw new FileOperateCanceledException();
				break;
			}
			// Finish is called whether or not the upload succeeded.
			progress.Finish();
			// For servers where the connection's server check is false, saves the local last-write
			// time (UTC, RFC 1123 "r" format) as the SYNCDATE property so DownloadSub can restore
			// it.
			if (!connect.IsProself(dstpath))
			{
				FileInfo fi = new FileInfo(srcpath);
				DateTime dt = fi.LastWriteTimeUtc;
				try
				{
					connect.PutProperty(dstpath, SYNCDATE, dt.ToString("r"), PROPERTY_NAMESPACE);
				}
				catch (WebDAVException ex)
				{
					if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager),
						5), dstpath, ex.Message), ResourceMessage.GetMessage(typeof(FileSyncManager),
						6), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
						throw new FileOperateCanceledException();
				}
			}
			// Only successful uploads are queued; in backup mode dstpath points into the temp
			// tree.
			if (isBackUpMode && result)
				backupMoveList.Add(dstpath);
			return result;
		}
		/// <summary>
		/// WebDAV Connectionがくじけてしまう不具合に遭遇した時のリトライを考慮し、
		/// 戻り値で失敗を返却する
		/// </summary>
		/// <param name="srcpath"></param>
		/// <param name="dstpath"></param>
		/// <returns></returns>
		private bool DownloadSub(string srcpath, string dstpath)
		{
			// srcpath is the server path and dstpath the local one; FileDownload takes them in the
			// reverse order. Returns false when the user chooses to go on after an error, and
			// throws on cancel or a No answer.
			bool result = false;
			DownloadThread downThread = connect.FileDownload(dstpath, srcpath);
			progress.SetThread(downThread);
			while (downThread.Thread.IsAlive)
			{
				Thread.Sleep(100);
				Application.DoEvents();
				if (progress.DialogResult == DialogResult.Cancel)
				{
					downThread.Cancel();
					downThread.Thread.Join();
					throw new FileOperateCanceledException();
				}
			}
			progress.Finish();
			if (progress.DialogResult == DialogResult.Cancel)
				throw new FileOperateCanceledException();
			if (downThread.Errors != null)
			{
				FileTransferExceptionContainer container = (FileTransferExceptionContainer)downThread.Errors[0];
				if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager), 7),
					container.SrcPath, container.Exception.Message), ResourceMessage.GetMessage(typeof(FileSyncManager),
					8), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
					throw new FileOperateCanceledException();
			}
			else
				result = true;
			// When a SYNCDATE property holds a value, it is parsed back and set as the local
			// file's LastWriteTime, so the timestamp of the original upload carries over.
			if (!connect.IsProself(srcpath))
			{
				try
				{
					string dt = connect.GetItemProperty(srcpath, SYNCDATE, PROPERTY_NAMESPACE);
					if (dt != null && dt != "")
					{
						FileInfo fi = new FileInfo(dstpath);
						fi.LastWriteTime = DateTime.Parse(dt);
						fi.Refresh();
					}
				}
				catch (WebDAVException ex)
				{
					if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager),
						9), dstpath, ex.Message), ResourceMessage.GetMessage(typeof(FileSyncManager),
						10), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
						throw new FileOperateCanceledException();
				}
			}
			return result;
		}

		#region ListUp
		/// <summary>
		/// ローカル・サーバのファイルツリー情報を収集
		/// </summary>
		public void ListUp()
		{
			// The local tree is built first from the saved sync info, then checked against the
			// disk.
			try
			{
				//ローカル側のツリー生成
				localfile = new InspectFile();
				localfile.ReadSyncInfo(syncinfo);
				localfile.CheckSyncInfo(localpath, false);

				// Creates every collection of serverpath below serverroot before listing and
				// caches it. For example, root "/dav/" and path "/dav/a/b/" create "/dav/a/" and
				// "/dav/a/b/".
				string collectionName = serverpath.Substring(serverroot.Length);
				string[] collectionNames = collectionName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				string collectionPath = serverroot;
				for (int i = 0; i < collectionNames.Length; i++)
				{
					collectionPath = collectionPath + collectionNames[i] + "/";
					if (!connect.FileExsists(collectionPath))
						connect.FileMakeDirectory(collectionPath);
					existFolderCache[collectionPath] = true;
				}
				progress.SetTotalFiles(0, 0);
				serverfile = new WebDAVInspectFile(connect, serverpath, serverroot, progress);
				// A null ServerRoot counts as a failed server read. This return skips the
				// ListupFinshed event and closing below; Start finds erroronlistup after the
				// thread ends.
				if (serverfile.ServerRoot == null)
				{
					erroronlistup = true;
					return;
				}
				serverfile.ReadSyncInfo(syncinfo);
				serverfile.CheckSyncInfo(serverpath, false);

				modifiedItems = new ArrayList();
				localfile.CompareSyncInfo(serverfile);
				ArrayList aitems = localfile.ModifiedItems;
				// Local-side differences get LOCAL_CHANGED, and only non-folder items add to the
				// byte and file totals.
				foreach (FileDataInfo fdi in aitems)
				{
					fdi.State |= LOCAL_CHANGED;
					modifiedItems.Add(fdi);
					if ((fdi.State & STATE_COLLECTION) == 0)
					{
						totalBytes += fdi.Size;
						totalFiles++;
					}
				}
				serverfile.CompareSyncInfo(localfile);
				aitems = serverfile.ModifiedItems;
				foreach (FileDataInfo fdi in aitems)
				{
					// Server-side items that already carry either change flag are not added again.
					if ((fdi.State & BOTH_CHANGED) == 0)
					{
						fdi.State |= SERVER_CHANGED;
						modifiedItems.Add(fdi);
						if ((fdi.State & STATE_COLLECTION) == 0)
						{
							totalBytes += fdi.Size;
							totalFiles++;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any listing exception is shown to the user and stops the sync by setting
				// erroronlistup.
				MessageBox.Show(ResourceMessage.GetMessage(typeof(FileSyncManager), 11) + ex.Message, 
					ResourceMessage.GetMessage(typeof(FileSyncManager), 12), MessageBoxButtons.OK, MessageBoxIcon.Error);
				erroronlistup = true;
			}
			// Raised after both success and a caught error, before the optional close.
			if (this.listupFinished != null)
				this.listupFinished(this, new System.EventArgs());
			if (this.closeProgress)
			{
				progress.Close();
				if (this.syncFinished != null)
					this.syncFinished(this, new System.EventArgs());
			}
		}
		#endregion

		/// <summary>
		/// Moves each queued temp entry to the matching place under serverpath, building parent
		/// folders on the way. A failed entry does not stop the loop; the last error is rethrown
		/// after it, which leaves the temp folder in place. Only when every move succeeds is temp
		/// removed and recreated empty.
		/// </summary>
		private void FileOperateCopyBackup()
		{
			//移動できなかったファイルは Temp に残し、エラーとして呼び出し元に返す
			Exception error = null;
			try
			{
				// Uses a nominal 1 MiB per entry as the byte total; 3 entries give 3145728.
				progress.SetTotalFiles(backupMoveList.Count * 1024 * 1024, backupMoveList.Count);
				foreach (string path in backupMoveList)
				{
					string localServerPath = path;
					bool isFolder = false;
					if (localServerPath.StartsWith("@"))
					{
						isFolder = true;
						localServerPath = localServerPath.Substring(1);
					}
					// Maps the temp tree back onto serverpath. With tempPath "/r/Temp/s/" and
					// serverpath "/r/Backup/s/", "/r/Temp/s/d/f.txt" becomes
					// "/r/Backup/s/d/f.txt".
					string backupPath = localServerPath.Replace(tempPath, serverpath);
					// Strips the root and then the file name: "d/f.txt" becomes "d", so
					// "/r/Backup/s/d/" is created before the move.
					string bPath = backupPath.Substring(serverpath.Length);

					if (bPath.LastIndexOf("/") > -1)
					{
						bPath = bPath.Substring(0, bPath.LastIndexOf("/"));
						string[] arr = bPath.Split('/');
						//一応validate check
						if (arr.Length > 0)
						{
							bPath = serverpath;
							foreach (string tmpPath in arr)
							{
								if (tmpPath != "")
									bPath += tmpPath + "/";
								if (!existFolderCache.Contains(bPath))
								{
									if (!connect.FileExsists(bPath))
										connect.FileMakeDirectory(bPath);
									existFolderCache[bPath] = true;
								}
							}
						}
					}
					

					progress.SetCommitFileName(Path.GetFileName(localServerPath));
					try
					{
						// A folder entry only needs its folder to exist at the target; files are
						// moved there.
						if (isFolder)
						{
							if (!existFolderCache.Contains(backupPath))
							{
								if (!connect.FileExsists(backupPath))
									connect.FileMakeDirectory(backupPath);
								existFolderCache[backupPath] = true;
							}
						}
						else
							connect.FileMove(localServerPath, backupPath, true);
					}
					catch (Exception ex)
					{
						error = ex;
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
			if (error != null)
				throw error;
			if (connect.FileExsists(tempPath))
				connect.FileRemove(tempPath);
			connect.FileMakeDirectory(tempPath);
			backupMoveList.Clear();
		}

		/// <summary>
		/// Roots are checked before the per-sync subfolders inside them, so each parent exists
		/// before its child is created.
		/// </summary>
		private void CheckBackupCollections()
		{
			if (!this.connect.FileExsists(tempRootPath))
			{
				this.connect.FileMakeDirectory(tempRootPath);
			}
			if (!this.connect.FileExsists(tempPath))
			{
				this.connect.FileMakeDirectory(tempPath);
			}
			if (!this.connect.FileExsists(trashRootPath))
			{
				this.connect.FileMakeDirectory(trashRootPath);
			}
			if (!this.connect.FileExsists(trashPath))
			{
				this.connect.FileMakeDirectory(trashPath);
			}
		}

		/// <summary>
		/// Mirrors the item's parent folders under trashPath, moves the server item there and sets
		/// it to expire 30 days from now. Always returns true.
		/// </summary>
		private bool FileOperateMoveTrash(FileDataInfo fdi, string serverFilePath, string filename)
		{
			string trashServerPath = trashPath;
			progress.SetDeleteFileName(filename);

			// FileName must contain a slash. For example, "/d/e/f.txt" yields segments "d" and
			// "e", so the target is trashPath + "d/e/f.txt".
			string fileName = fdi.FileData.FileName.Substring(0, fdi.FileData.FileName.LastIndexOf("/"));
			string[] arr = fileName.Split('/');
			foreach (string tmpPath in arr)
			{
				if (tmpPath != "")
				{
					trashServerPath += tmpPath + "/";
					if (!existFolderCache.Contains(trashServerPath))
					{
						if (!connect.FileExsists(trashServerPath))
							connect.FileMakeDirectory(trashServerPath);
						existFolderCache[trashServerPath] = true;
					}
				}
			}

			filename = trashServerPath + filename;
			//Serverからなくなっているとき移動削除は無視
			if (connect.FileExsists(serverFilePath))
			{
				connect.FileMove(serverFilePath, filename, true);
				connect.SetFileExpire(filename, DateTime.Now.AddDays(30));
			}
			return true;
		}

		/// <summary>
		/// Handles a server-side deletion in backup mode: the local copy is sent back into the temp
		/// tree instead of being deleted locally. If the local item is already gone, nothing is
		/// done and the method returns true.
		/// </summary>
		private bool FileOperateBackupLocalDelete(FileDataInfo fdi, string srcpath, string dstpath, string filename)
		{
			bool result = false;
			srcpath = srcpath.Replace(serverpath, tempPath);

			if (!File.Exists(dstpath) && !Directory.Exists(dstpath))
			{
				return true;
			}
			if (Directory.Exists(dstpath))
			{
				// Creates each folder of the temp path one segment at a time and queues the folder
				// with the "@" marker.
				string parent = srcpath.Substring(tempPath.Length);
				string[] arr = parent.Split('/');
				string curPath = tempPath;
				foreach (string p in arr)
				{
					if (p != "")
						curPath = curPath + p + "/";
					if (!existFolderCache.Contains(curPath))
					{
						if (!connect.FileExsists(curPath))
							connect.FileMakeDirectory(curPath);
						existFolderCache[curPath] = true;
					}
				}
				backupMoveList.Add("@" + srcpath);
				result = true;
			}
			else
			{
				FileInfo fi = new FileInfo(dstpath);
				// A failed size request leaves -1, which never matches a real length, so the file
				// is uploaded again.
				long size = -1;
				try
				{
					size = connect.GetFileSize(srcpath, 0);
				}
				catch (Exception)
				{
				}
				// If sizes differ, the local file is uploaded into temp; if they are equal, the
				// existing temp copy is only queued for the move.
				if (size != fi.Length)
				{
					progress.AddTotalFileSize(fi.Length);
					progress.SetFileName(dstpath, srcpath, fi.Length);
					result = UploadSub(dstpath, srcpath);
				}
				else
				{
					backupMoveList.Add(srcpath);
					result = true;
				}
			}
			//sync情報を改ざん
			fdi.State = LOCAL_CHANGED + OPERATE_RENAMED;
			fdi.FileData.DateLastModified = fdi.OldDateLastModified;
			if (!localfile.UpdateSyncInfo(fdi))
				localfile.AppendFileUpDate(fdi);


			return result;
		}

		/// <summary>
		/// Needs serverpath at least two levels below some parent. For "/r/Backup/s/", suffix is
		/// "/s", parent becomes "/r", tempPath "/r/Temp/s/", trashPath "/r/Trash/s/", and the roots
		/// "/r/Temp/" and "/r/Trash/".
		/// </summary>
		private void GetBackupPath()
		{
			string parent = null;
			if (this.serverpath == null)
				return;
			parent = serverpath.EndsWith("/") ? serverpath.Substring(0, serverpath.Length - 1) : serverpath;
			string suffix = parent.Substring(parent.LastIndexOf("/"));
			for (int i = 0; i < 2; i++)
				parent = parent.Substring(0, parent.LastIndexOf("/"));
			tempPath = parent + string.Format("/{0}{1}/", TEMP, suffix);
			trashPath = parent + string.Format("/{0}{1}/", TRASH, suffix);
			tempRootPath = parent + string.Format("/{0}/", TEMP);
			trashRootPath = parent + string.Format("/{0}/", TRASH);
		}

		/// <summary>
		/// Redirects the server path into the temp tree. Locally changed folders are created there
		/// and queued. Conflicting and local-only files are uploaded there. Server-only changes do
		/// nothing and return true.
		/// </summary>
		private bool FileOperateBackup(FileDataInfo fdi, string localFilePath, string serverFilePath, string filename)
		{
			bool result = true;
			serverFilePath = serverFilePath.Replace(serverpath, tempPath);

			if ((fdi.State & STATE_COLLECTION) != 0)
			{
				//コレクションを作成し移動対象にする
				if ((fdi.State & LOCAL_CHANGED) != 0)
				{
					string parent = serverFilePath.Substring(tempPath.Length);
					string[] arr = parent.Split('/');
					string curPath = tempPath;
					foreach (string p in arr)
					{
						if (p != "")
							curPath = curPath + p + "/";
						if (!existFolderCache.Contains(curPath))
						{
							if (!connect.FileExsists(curPath))
								connect.FileMakeDirectory(curPath);
							existFolderCache[curPath] = true;
						}
					}
					backupMoveList.Add("@" + serverFilePath);
				}
			}
			else if ((fdi.State & BOTH_CHANGED) == BOTH_CHANGED)
			{
				//コンフリクト:削除 : 削除は行われないので作成と同じように処理する
				progress.SetFileName(localFilePath, serverFilePath, fdi.Size);
				result = UploadSub(localFilePath, serverFilePath);
			}
			else if ((fdi.State & SERVER_CHANGED) != 0)
			{
				//ダウンロードのみ : 削除されていない場合は存在しないはずだがイレギュラーな事態なので無視
			}
			else
			{
				progress.SetFileName(localFilePath, serverFilePath, fdi.Size);
				result = UploadSub(localFilePath, serverFilePath);
			}
			return result;
		}
		/// <summary>
		/// The localpath and serverpath parameters hide the fields of the same names and hold full
		/// item paths here. Folders are recreated on the side that lacks them. Files are uploaded,
		/// downloaded, or decided by the conflict setting or dialog.
		/// </summary>
		private bool FileOperateUpdate(FileDataInfo fdi, string localpath, string serverpath, string filename)
		{
			bool result = false;
			if ((fdi.State & STATE_COLLECTION) != 0)
			{
				if ((fdi.State & LOCAL_CHANGED) != 0)
				{
					//存在するならなにもしないが、なければサーバ上に作成しなおす
					if (!connect.FileExsists(serverpath))
						connect.FileMakeDirectory(serverpath);
				}
				else
				{
					if (!Directory.Exists(localpath))
						Directory.CreateDirectory(localpath);
				}
				result = true;
			}

			else if ((fdi.State & BOTH_CHANGED) == BOTH_CHANGED)
			{
				progress.SetFileName(localpath, serverpath, fdi.Size);
				FileOperate localConflict = ConflictOperationUpload;
				if (ConflictOperationUpload == FileOperate.Conform)
				{
					// Always passes true here, because this branch is reached only for non-folder
					// items.
					OperateConform conform = new OperateConform(ConformType.Conflict, filename, ((fdi.State & STATE_COLLECTION) == 0));
					conform.ShowDialog();
					localConflict = conform.Result;
					if (conform.OperateSame)
						ConflictOperationUpload = localConflict;
				}
				// Results other than Cancel, Upload or Download leave result false.
				if (localConflict == FileOperate.Cancel)
					throw new FileOperateCanceledException();
				if (localConflict == FileOperate.Upload)
				{
					progress.SetFileName(localpath, serverpath, fdi.Size);
					result = UploadSub(localpath, serverpath);
				}
				else if (localConflict == FileOperate.Download)
				{
					progress.SetFileName(serverpath, localpath, fdi.Size);
					result = DownloadSub(serverpath, localpath);
					// After a download, the server's record is copied into the local sync info so
					// the next comparison sees both sides equal.
					FileDataInfo fd = serverfile.GetFileUpDate(fdi.FileData.FileName);
					if (!localfile.UpdateSyncInfo(fd))
						localfile.AppendFileUpDate(fd);
				}
			}
			else if ((fdi.State & SERVER_CHANGED) != 0)
			{
				progress.SetFileName(serverpath, localpath, fdi.Size);
				result = DownloadSub(serverpath, localpath);
				FileDataInfo fd = serverfile.GetFileUpDate(fdi.FileData.FileName);
				if (!localfile.UpdateSyncInfo(fd))
					localfile.AppendFileUpDate(fd);
			}
				//ファイル操作：アップロードのみ
			else
			{
				progress.SetFileName(localpath, serverpath, fdi.Size);
				result = UploadSub(localpath, serverpath);
			}
			return result;
		}

		/// <summary>
		/// Handles a local deletion: srcpath is local, dstpath is server. If the server item is
		/// already gone, NoOperate is forced, no prompt appears, and the method returns false.
		/// </summary>
		private bool FileOperateServerDelete(FileDataInfo fdi, string srcpath, string dstpath, string filename)
		{
			bool result = false;
			FileOperate ServerDelete = DeleteOperationUpload;

			////操作設定が既に存在しているとき、存在が確認できなくなった時は操作確認
			if (!connect.FileExsists(dstpath))
				ServerDelete = FileOperate.NoOperate;
			if (ServerDelete == FileOperate.Conform)
			{
				OperateConform conform = new OperateConform(ConformType.ServerDelete, filename, ((fdi.State & STATE_COLLECTION) == 0));
				conform.ShowDialog();
				ServerDelete = conform.Result;
				if (conform.OperateSame)
					DeleteOperationUpload = ServerDelete;
			}
			if (ServerDelete == FileOperate.Cancel)
				throw new FileOperateCanceledException();
			// A failed server delete asks Yes/No; Yes continues with result false.
			if (ServerDelete == FileOperate.Delete)
			{
				try
				{
					progress.SetDeleteFileName(dstpath);
					connect.FileRemove(dstpath);
					result = true;
				}
				catch (DeleteMethodException ex)
				{
					if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager),
						13), filename, ex.Message), ResourceMessage.GetMessage(typeof(FileSyncManager),
						14), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
						throw new FileOperateCanceledException();
				}
			}
			else if (ServerDelete == FileOperate.Download)
			{
				// Restores the item from the server instead of deleting it: a folder is recreated
				// locally, a file is downloaded. The local sync info then takes the server's
				// record.
				FileDataInfo fd = serverfile.GetFileUpDate(fdi.FileData.FileName);
				if (connect.IsCollection(dstpath))
				{
					Directory.CreateDirectory(srcpath);
					result = true;

				}
				else
				{
					progress.AddTotalFileSize(fd.Size);
					progress.SetFileName(dstpath, srcpath, fd.Size);
					result = DownloadSub(dstpath, srcpath);
				}
				if (!localfile.UpdateSyncInfo(fd))
					localfile.AppendFileUpDate(fd);
			}
			return result;
		}

		/// <summary>
		/// Handles a server deletion: srcpath is server, dstpath is local. If the local item is
		/// already gone, Delete is forced without a prompt, and the server's record is still copied
		/// into the sync info.
		/// </summary>
		private bool FileOperateLocalDelete(FileDataInfo fdi, string srcpath, string dstpath, string filename)
		{
			bool result = false;
			//操作設定が既に存在しているとき、存在が確認できなくなった時は操作確認
			FileOperate LocalDelete = DeleteOperationDownload;

			if (!File.Exists(dstpath) && !Directory.Exists(dstpath))
				LocalDelete = FileOperate.Delete;
			if (LocalDelete == FileOperate.Conform)
			{
				OperateConform conform = new OperateConform(ConformType.LocalDelete, filename, ((fdi.State & STATE_COLLECTION) == 0));
				conform.ShowDialog();
				LocalDelete = conform.Result;
				if (conform.OperateSame)
					DeleteOperationDownload = LocalDelete;
			}
			if (LocalDelete == FileOperate.Cancel)
				throw new FileOperateCanceledException();
			if (LocalDelete == FileOperate.Delete)
			{
				try
				{
					progress.SetDeleteFileName(dstpath);
					if (File.Exists(dstpath))
						File.Delete(dstpath);
					else if (Directory.Exists(dstpath))
						Directory.Delete(dstpath, true);
					result = true;
				}
				catch (IOException ex)
				{
					if (MessageBox.Show(string.Format(ResourceMessage.GetMessage(typeof(FileSyncManager),
						15), filename, ex.Message), ResourceMessage.GetMessage(typeof(FileSyncManager),
						16), MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
						throw new FileOperateCanceledException();
				}
				// Runs whether or not the local delete succeeded.
				FileDataInfo fd = serverfile.GetFileUpDate(fdi.FileData.FileName);
				if (!localfile.UpdateSyncInfo(fd))
					localfile.AppendFileUpDate(fd);
			}
			else if (LocalDelete == FileOperate.Upload)
			{
				// Upload puts the local item back on the server and records it locally as 0x10003
				// with its old date.
				if (Directory.Exists(dstpath))
				{
					connect.FileMakeDirectory(srcpath);
					result = true;
				}
				else
				{
					FileInfo fi = new FileInfo(dstpath);
					progress.AddTotalFileSize(fi.Length);
					progress.SetFileName(dstpath, srcpath, fi.Length);
					result = UploadSub(dstpath, srcpath);
				}
				fdi.State = LOCAL_CHANGED + OPERATE_RENAMED;
				fdi.FileData.DateLastModified = fdi.OldDateLastModified;
				if (!localfile.UpdateSyncInfo(fdi))
					localfile.AppendFileUpDate(fdi);
			}
			return result;
		}
		/// <summary>
		/// ローカルとサーバの差分ファイルの処理
		/// </summary>
		public void Run()
		{
			// Remove mode deletes the server folder and the sync info file. Errors are ignored,
			// and it returns without processing items.
			bool isError = false;
			if (isRemoveMode)
			{
				try
				{
					progress.SetTotalFiles(0, 1);
					connect.FileRemove(serverpath);
					File.Delete(syncinfo);
				}
				catch (Exception) { }
				finally
				{
					progress.Close();
					if (this.syncFinished != null)
						this.syncFinished(this, new System.EventArgs());
				}
				return;
			}
			if (isBackUpMode)
			{
				// Backup paths must be computed before the loop, because the helpers map server
				// paths into tempPath.
				GetBackupPath();
				CheckBackupCollections();
			}
			try
			{
				progress.SetTotalFiles(totalBytes, totalFiles);
				foreach (FileDataInfo fdi in modifiedItems)
				{
					// Strips a leading slash before joining. For example, "/d/f.txt" with
					// localpath "C:/w/" gives "C:/w/d/f.txt", and the server path is serverpath +
					// "d/f.txt".
					string localFilePath = fdi.FileData.FileName;
					localFilePath = localFilePath.Replace("\\", "/");
					localpath = localpath.Replace("\\", "/");
					if (localFilePath.StartsWith("/"))
						localFilePath = localpath + localFilePath.Substring(1);
					else
						localFilePath = localpath + localFilePath;

					string serverFilePath = fdi.FileData.FileName.StartsWith("/") ? fdi.FileData.FileName.Substring(1) : fdi.FileData.FileName;
					serverFilePath = serverpath + serverFilePath;
					// Last path segment, used in dialogs and trash names.
					string filename = serverFilePath.Substring(serverFilePath.LastIndexOf("/") + 1);
					bool result = false;
					// Modified, created and renamed items all go through the same update or backup
					// routine. For deletions, LOCAL_CHANGED means the local side deleted the item,
					// so the server copy is handled; otherwise the server deleted it and the local
					// copy is handled.
					switch (fdi.State & OPERATE_MASK)
					{
						//ファイル操作:アップロード・ダウンロードのいずれか
						case OPERATE_MODIFIED: //既存ファイルで更新
						case OPERATE_CREATED://新規アップロード
						case OPERATE_RENAMED://リネーム
							result = isBackUpMode ? FileOperateBackup(fdi, localFilePath, serverFilePath, filename) :
								FileOperateUpdate(fdi, localFilePath, serverFilePath, filename);
							break;
						//ファイル操作 : 共通
						case OPERATE_DELETED:
							//サーバ側での削除
							if ((fdi.State & LOCAL_CHANGED) != 0)
							{
								result = isBackUpMode ? FileOperateMoveTrash(fdi, serverFilePath, filename) :
									FileOperateServerDelete(fdi, localFilePath, serverFilePath, filename);
							}
							//ローカルでの削除
							else
							{
								result = isBackUpMode ? FileOperateBackupLocalDelete(fdi, serverFilePath, localFilePath, filename) :
									FileOperateLocalDelete(fdi, serverFilePath, localFilePath, filename);
							}
							break;
					}
					// Recorded per item so the error path in finally can save partial progress.
					fdi.OperateFinished = result;
					if(!result)
						isError = true;					
				}
                // The sync info is written only if every item succeeded. The backup move runs
                // after that and can still throw.
                Directory.CreateDirectory(Path.GetDirectoryName(syncinfo));
				if (!isError)
					localfile.WriteSyncInfo(syncinfo);
				if(isBackUpMode)
					FileOperateCopyBackup();
			}
			catch (InsufficientStorageException)
			{
				isError = true;
				// Form1.Result codes seen here: 1 cancel, 2 storage full, 3 any other error.
				Form1.Result = 2;	//容量オーバ
			}
			catch (FileOperateCanceledException)
			{
				isError = true;
				Form1.Result = 1;	//キャンセル
			}
			catch (Exception ex)
			{
				MessageBox.Show(ResourceMessage.GetMessage(typeof(FileSyncManager), 
							17) + ex.Message, 
							ResourceMessage.GetMessage(typeof(FileSyncManager), 
							18), MessageBoxButtons.OK, MessageBoxIcon.Error);
				isError = true;
				Form1.Result = 3;//システムエラー
			}
			finally
			{
				// On error, reloads the saved sync info and merges in only finished items. Items
				// marked deleted in localfile get OPERATE_DELETED in the saved record. Others are
				// appended, or their FileData is replaced. Errors during this merge are ignored.
				if (isError)
				{
					try 
					{
						//ファイル操作を完了したものだけでも更新する
						InspectFile temp = new InspectFile();
						temp.ReadSyncInfo(syncinfo);
						foreach (FileDataInfo fdi in modifiedItems)
						{
							if (fdi.OperateFinished)
							{
								FileDataInfo fdR = temp.GetFileUpDate(fdi.FileData.FileName);
								FileDataInfo fdL = localfile.GetFileUpDate(fdi.FileData.FileName);
								if (fdL != null)
								{
									if ((fdL.State & OPERATE_DELETED) == OPERATE_DELETED)
									{
										if (fdR != null)
											fdR.State = OPERATE_DELETED;
									}
									else
									{
										if (fdR == null)
											temp.AppendFileUpDate(fdL);
										else
											fdR.FileData = fdL.FileData;
									}
								}
							}
						}
						temp.WriteSyncInfo(syncinfo);
					}
					catch (Exception) { }
				}
				// The dialog is closed and SyncFinshed is raised on every path out of the main
				// loop.
				progress.Close();
				if (this.syncFinished != null)
					this.syncFinished(this, new System.EventArgs());
			}
		}
	}
}
