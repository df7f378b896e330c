/*
 * Holds the sync tool's configuration (server and local paths, credentials, SSL policy, proxy,
 * schedules, file-operation choices and sync triggers) and reads and writes it as a "key = value"
 * text file. It also asks the WebDAV server for its root path. Load reads back every key that Save
 * writes, mostly through the property setters so their normalization runs, and loads the client
 * certificate only after all lines are read. GetServerRoot retries in a loop while the user
 * accepts an SSL warning or enters credentials, and any other failure is reported in a message box
 * and returns null.
 */
using System;
using System.Net;
using System.Xml;
using System.Web;
using System.Collections;
using System.IO;
using ElriBex.Common.Resource;
using ElriBex.Common.Encryption;
using ElriBex.Proself.Connection;
using ElriBex.Proself.Connection.Exceptions;
using ElriBex.Proself.Connection.Log;
using System.Windows.Forms;

using System.Security.Cryptography.X509Certificates;
using ElriBex.Proself.SyncTool.Settings;
using ElriBex.Proself.SyncTool.Util;
using ElriBex.Proself.SyncTool.Forms;
using ElriBex.Proself.SyncTool.OperateManager;

namespace ElriBex.Proself.SyncTool.Settings
{
	/// <summary>
	/// 設定ファイルに関するクラス
	/// </summary>
	public class SettingFile
	{
		/// <summary>
		/// This SSL policy is shared: the CERFile setter and Load put the client certificate into
		/// it, and GetServerRoot passes it to each WebDAVConnection.
		/// </summary>
		private CustomCertificatePolicy policy = new CustomCertificatePolicy();
		private String clientCertificate;
		private LogManager log = new LogManager();

		private bool backupMode = false; ///** Backupモードか **/
		private bool removeMode = false; ///** 共有モードか **/
		private String serverpath = "";
		private String localpath = "";
		/// <summary>
		/// Starts as a file in the per-user application data folder; Save and Load neither write
		/// nor read it.
		/// </summary>
		private String syncinfo = GetDefaultSyncInfoFilePath();
		private AuthInfomation authInfo = new AuthInfomation();
		private String serverroot = "";
		private bool isAuthentication = true;
		private bool useProxy = false;
		/// <summary>
		/// Null when no proxy address is set; the ProxyAddress setter creates and clears it.
		/// </summary>
		private WebProxy proxy = null;
		private bool useProxyAuth = false;
		private AuthInfomation proxyAuth = new AuthInfomation();
		/// <summary>
		/// Holds ScheduleSetting entries. Load appends to this list without clearing it, so loading
		/// twice duplicates the entries.
		/// </summary>
		private ArrayList schedule = new ArrayList();

		/// <summary>
		/// Each action stays FileOperate.Conform until Load parses a value for it.
		/// </summary>
		private FileOperate actionServerDelete = FileOperate.Conform;
		private FileOperate actionLocalDelete = FileOperate.Conform;
		private FileOperate actionConfrict = FileOperate.Conform;
		private bool silent = false; 

		private bool syncOnStart = false;
		private bool syncOnExit = false;

		/// <summary>
		/// Policy
		/// </summary>
		public ElriBex.Proself.Connection.CustomCertificatePolicy Policy
		{
			get
			{
				return policy;
			}
			set
			{
				this.policy = value;
			}
		}
		/// <summary>
		/// LogManager
		/// </summary>
		public ElriBex.Proself.Connection.Log.LogManager LogManager
		{
			get
			{
				return log;
			}
			set
			{
				this.log = value;
			}
		}

		/// <summary>
		/// ServerPath
		/// </summary>
		public String ServerPath
		{
			get
			{
				return serverpath.Replace("${user}",AuthInfo.UsrAcc);
			}
			set
			{
				// Stored without its trailing slash, removed through
				// WebDAVConnection.RemoveLastSlash.
				serverpath = ElriBex.Proself.Connection.WebDAVConnection.RemoveLastSlash(value);
			}
		}
		/// <summary>
		/// SyncInfo
		/// </summary>
		public String SyncInfo
		{
			get
			{
				return syncinfo;
			}
			set
			{
				this.syncinfo = value;
			}
		}
		/// <summary>
		/// AuthInfo
		/// </summary>
		public AuthInfomation AuthInfo
		{
			get
			{
				return authInfo;
			}
			set
			{
				this.authInfo = value;
			}
		}
		/// <summary>
		/// ServerRoot
		/// </summary>
		public String ServerRoot
		{
			get
			{
				return serverroot;
			}
			set
			{
				this.serverroot = value;
				if(serverroot != null && !serverroot.EndsWith("/"))
					serverroot += "/";
			}
		}
		/// <summary>
		/// IsAuthentication
		/// </summary>
		public bool IsAuthentication
		{
			get
			{
				return isAuthentication;
			}
			set
			{
				isAuthentication = value;
			}
		}
		/// <summary>
		/// LocalPath
		/// </summary>
		public String LocalPath
		{
			get
			{
				return localpath;
			}
			set
			{
				localpath = value;
				// Strips one trailing backslash, so C:\sync\ is stored as C:\sync.
				if(localpath.EndsWith("\\"))
					localpath = localpath.Substring(0,localpath.Length-1);
			}
		}
		/// <summary>
		/// CERFile
		/// </summary>
		public String CERFile
		{
			get
			{
				return clientCertificate;
			}
			set
			{
				this.clientCertificate = value;

				// A certificate that can't be loaded is reported in a message box, and the path is
				// cleared to an empty string, which Save then writes as CERFile.
				try
				{
					if(clientCertificate != null && clientCertificate != "")
						policy.ClientCertificate = X509Certificate.CreateFromCertFile(clientCertificate);
				}
				catch(Exception e)
				{
					MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 1),e.Message),
										ResourceMessage.GetMessage(typeof(SettingFile), 2),
										MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					clientCertificate = "";
				}
			}
		}
		/// <summary>
		/// UseProxy
		/// </summary>
		public bool UseProxy
		{
			get
			{
				return useProxy;
			}
			set
			{
				this.useProxy = value;
			}
		}
		/// <summary>
		/// ProxySetting
		/// </summary>
		public WebProxy Proxy
		{
			get
			{
				return proxy;
			}
		}
		/// <summary>
		/// ProxyAddress
		/// </summary>
		public String ProxyAddress
		{
			get
			{
				// With no proxy object the address reads as empty. Save writes that value, and
				// Load passes it back to the setter, which clears the proxy.
				if(proxy == null)	return "";
				return proxy.Address.ToString();
			}
			set
			{
				// A null or empty address removes the proxy instead of creating one. Any other
				// string goes to the WebProxy constructor, which throws if the string can't be
				// used as an address.
				if(value == null || value == "")
				{
					
					proxy = null;
					return;
				}

				proxy = new WebProxy(value);
				
			}
		}
		/// <summary>
		/// UseProxyAuth
		/// </summary>
		public bool UseProxyAuth
		{
			get
			{
				return useProxyAuth;
			}
			set
			{
				this.useProxyAuth = value;
			}
		}
		/// <summary>
		/// ProxyAuth
		/// </summary>
		public AuthInfomation ProxyAuth
		{
			get
			{
				return proxyAuth;
			}
			set
			{
				this.proxyAuth = value;
			}
		}
		/// <summary>
		/// Schedule
		/// </summary>
		public ArrayList Schedule
		{
			get
			{
				// The property has only a getter, so callers change the list in place.
				return schedule;
			}
		}

		/// <summary>
		/// ActionServerDelete
		/// </summary>
		public FileOperate ActionServerDelete
		{
			get
			{
				return actionServerDelete;
			}
			set
			{
				this.actionServerDelete = value;
			}
		}
		/// <summary>
		/// ActionLocalDelete
		/// </summary>
		public FileOperate ActionLocalDelete
		{
			get
			{
				return actionLocalDelete;
			}
			set
			{
				this.actionLocalDelete = value;
			}
		}
		/// <summary>
		/// ActionConfrict
		/// </summary>
		public FileOperate ActionConfrict
		{
			get
			{
				return actionConfrict;
			}
			set
			{
				this.actionConfrict = value;
			}
		}

		public bool SilentMode
		{
			get
			{
				return silent;
			}
			set
			{
				this.silent = value;
			}
		}

		/** 起動時に自動的に同期を実行する */ 
		public bool SyncOnStart
		{
			get
			{
				return syncOnStart;
			}
			set
			{
				syncOnStart = value;
			}
		}
		/** 終了時に自動的に同期を実行する */
		public bool SyncOnExit
		{
			get
			{
				return syncOnExit;
			}
			set
			{
				syncOnExit = value;
			}
		}
		
		/** Backupモードかどうかを表示する　*/
		public bool BackupMode
		{
			get
			{
				return backupMode;
			}
			set
			{
				this.backupMode = value;
			}
		}
		/** Removeモードかどうかを表示する　*/
		public bool RemoveMode
		{
			get
			{
				return removeMode;
			}
			set
			{
				this.removeMode = value;
			}
		}

		#region 操作

		/// <summary>
		/// SettingFile コンストラクタ
		/// </summary>
		public SettingFile()
		{
		}

		/// <summary>
		/// ファイルに保存する
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public bool Save(String filePath)
		{
			// The parent folder is created first so the writer can open the file on the very first
			// save.
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			StreamWriter writer = null;
			// An IO error is shown and Save returns false, so the caller knows nothing was written.
			try
			{
				writer = new StreamWriter(filePath,false);
				//同期先情報
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 26));
				// Written through the getter, so "${user}" is already replaced by the current
				// account name.
				writer.WriteLine("ServerPath = " + ServerPath);
				writer.WriteLine("ServerRoot = " + ServerRoot);
				writer.WriteLine("LocalPath = " + LocalPath);
				writer.WriteLine("");
				//Log
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 27));
				writer.WriteLine("LogPath = " + LogManager.LogPath);
				writer.WriteLine("LogOutput = " + LogManager.FileOption);
				writer.WriteLine("");
				//認証情報
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 28));
				writer.WriteLine("IsAuthentication = " + IsAuthentication);
				// Credentials are written only when authentication is on; otherwise both keys are
				// still written, with empty values.
				if(IsAuthentication)
				{
					writer.WriteLine("UsrAcc = " + AuthInfo.UsrAcc);
					// The password is stored encrypted with StringEncryption, and Load decrypts it
					// with the same key string.
					writer.WriteLine("Password = " + StringEncryption.EncryptString(AuthInfo.Password,"YOUR_PASSWORD_ENCRYPTION_KEY"));
				}
				else
				{
					writer.WriteLine("UsrAcc = ");
					writer.WriteLine("Password = ");
				}
				// Written from the field, so the value is whatever path the CERFile setter or Load
				// last stored.
				writer.WriteLine("CERFile = " + clientCertificate);
				writer.WriteLine("");
				//SSL認証設定
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 29));
				writer.WriteLine("expired = " + Policy.Expired.ToString());
				writer.WriteLine("untrustroot = " + Policy.UntrustRoot.ToString());
				writer.WriteLine("wrongusage = " + Policy.WrongUsage.ToString());
				writer.WriteLine("");
				//プロキシ設定
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 30));
				writer.WriteLine("Proxy = " + UseProxy);
				writer.WriteLine("ProxyAddress = " + ProxyAddress);
				writer.WriteLine("ProxyAuth = " + UseProxyAuth);
				if(UseProxyAuth)
				{
					writer.WriteLine("ProxyUsrAcc = " + ProxyAuth.UsrAcc);
					writer.WriteLine("ProxyPassword = " + StringEncryption.EncryptString(ProxyAuth.Password,"YOUR_PROXY_PASSWORD_ENCRYPTION_KEY"));
				}
				else
				{
					writer.WriteLine("ProxyUsrAcc = ");
					writer.WriteLine("ProxyPassword = ");
				}
				writer.WriteLine("");
				//スケジュール設定
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 31));
				// One Schedule line is written per entry, in the "week:hour:minute" form from
				// ScheduleSetting.SaveToString.
				foreach(ScheduleSetting sc in schedule)
				{
					writer.WriteLine("Schedule = " + sc.SaveToString());
				}

				writer.WriteLine("ActionServerDelete = " + actionServerDelete.ToString());
				writer.WriteLine("ActionLocalDelete = " + actionLocalDelete.ToString());
				writer.WriteLine("ActionConfrict = " + actionConfrict.ToString());
				writer.WriteLine("Silent = " + silent.ToString());
				writer.WriteLine("");
				//同期設定
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 32));
				writer.WriteLine("SyncOnStart = " + syncOnStart.ToString());
				writer.WriteLine("SyncOnExit = " + syncOnExit.ToString());
				writer.WriteLine(ResourceMessage.GetMessage(typeof(SettingFile), 33));
				writer.WriteLine("BackupMode = " + backupMode.ToString());
				writer.Flush();
				writer.Close();
				
			}
			catch(IOException e)
			{
				MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 16),e.Message),
								ResourceMessage.GetMessage(typeof(SettingFile), 17),
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				// Closing again in finally covers the case where an exception left the writer
				// open.
				if(writer != null)	writer.Close();
			}
			return true;
		}
		/// <summary>
		/// ファイルから読込む
		/// </summary>
		/// <param name="filePath"></param>
		public bool Load(String filePath)
		{
			StreamReader reader = null;
			// A missing file returns false without a message and leaves every setting unchanged.
			if(File.Exists(filePath) == false)	return false;

			try
			{
				reader = new StreamReader(filePath);
				// Peek returns -1 at the end of the stream, so the loop reads every line.
				while(reader.Peek() > -1)
				{
					String[] ss = null;
					String line = reader.ReadLine();
					// Splits only at the first "=", so "Password = ab=cd" gives the key "Password
					// " and the value " ab=cd" before trimming.
					int index = line.IndexOf("=");
					if(index < 0)
					{
						ss = new String[1];
						ss[0] = line;
					}
					else
					{
						ss = new String[2];
						ss[0] = line.Substring(0,index);
						ss[1] = line.Substring(index+1);
					}

					// Lines without "=" and comment lines are skipped. The "#" test runs before
					// trimming, so only a "#" in the first column marks a comment.
					if(ss[0].StartsWith("#") || ss.Length < 2)	continue;

					ss[0] = ss[0].Trim();
					ss[1] = ss[1].Trim();

					// Keys are matched case-sensitively after trimming, and unknown keys are
					// ignored. Most flags compare the lowercased value with "true", so any other
					// text reads as false. Silent uses bool.Parse and the FileOperate keys use
					// case-insensitive Enum.Parse; both throw on text they don't recognize.
					if(ss[0] == "ServerPath")					ServerPath = ss[1];
					else if(ss[0] == "ServerRoot")			ServerRoot = ss[1];
					else if(ss[0] == "LocalPath")			LocalPath = ss[1];
					else if(ss[0] == "UsrAcc")				AuthInfo.UsrAcc = ss[1];
					else if(ss[0] == "Password")
					{
						try
						{
							// If the value fails to decrypt, the error is ignored and the previous
							// password is kept.
							AuthInfo.Password = StringEncryption.DecryptString(ss[1],"YOUR_PASSWORD_ENCRYPTION_KEY");
						}
						catch(Exception){}
					}
					else if(ss[0] == "IsAuthentication")	IsAuthentication = ss[1].ToLower() == "true";
					else if(ss[0] == "CERFile")			clientCertificate = ss[1];
					else if(ss[0] == "LogPath")			log.LogPath = ss[1];
					else if(ss[0] == "LogOutput")			log.FileOption = ss[1].ToLower() == "true";
					else if(ss[0] == "expired")				policy.Expired = ss[1].ToLower() == "true";
					else if(ss[0] == "untrustroot")			policy.UntrustRoot = ss[1].ToLower() == "true";
					else if(ss[0] == "wrongusage")			policy.WrongUsage = ss[1].ToLower() == "true";
					else if(ss[0] == "Proxy")				UseProxy = ss[1].ToLower() == "true";
					else if(ss[0] == "ProxyAuth")			UseProxyAuth = ss[1].ToLower() == "true";
					else if(ss[0] == "ProxyAddress")		ProxyAddress = ss[1];
					else if(ss[0] == "ProxyUsrAcc")		ProxyAuth.UsrAcc = ss[1];
					else if(ss[0] == "ProxyPassword")
					{
						try
						{
							// As with the account password, a decryption failure leaves
							// ProxyAuth.Password unchanged.
							ProxyAuth.Password = StringEncryption.DecryptString(ss[1],"YOUR_PROXY_PASSWORD_ENCRYPTION_KEY");
						}
						catch(Exception){}
					}
					else if(ss[0] == "Schedule")			this.Schedule.Add(new ScheduleSetting(ss[1]));

					else if(ss[0] == "ActionServerDelete")	this.ActionServerDelete = (FileOperate) Enum.Parse(typeof(FileOperate),ss[1],true);
					else if(ss[0] == "ActionLocalDelete")	this.ActionLocalDelete = (FileOperate)Enum.Parse(typeof(FileOperate),ss[1],true);
					else if(ss[0] == "ActionConfrict")		this.ActionConfrict = (FileOperate)Enum.Parse(typeof(FileOperate),ss[1],true);
					else if(ss[0] == "Silent")				this.SilentMode = bool.Parse(ss[1]);

					else if(ss[0] == "SyncOnStart")			this.syncOnStart = ss[1].ToLower() == "true";
					else if(ss[0] == "SyncOnExit")			this.syncOnExit = ss[1].ToLower() == "true";
					else if(ss[0] == "BackupMode")			this.backupMode = ss[1].ToLower() == "true";
				}

				// CERFile was stored in the field rather than through its setter, so the
				// certificate is loaded here, after every line is read. If loading fails, the
				// general handler below catches it.
				if(clientCertificate != null && clientCertificate != "")
					policy.ClientCertificate = X509Certificate.CreateFromCertFile(clientCertificate);

				return true;
			}
			catch(IOException e)
			{
				// IO failures and any other exception, such as a bad schedule number or enum name,
				// each show a message and return false. Lines already processed stay applied.
				MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 3),e.Message),
								ResourceMessage.GetMessage(typeof(SettingFile), 4));
				return false;
			}
			catch(Exception e)
			{
				MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 5),e.Message),
								ResourceMessage.GetMessage(typeof(SettingFile), 6));
				return false;
			}
			finally
			{
				if(reader != null)	reader.Close();
			}
		}
		#endregion

		#region サーバ情報取得
		/// <summary>
		/// サーバルートを取得する. 
		/// </summary>
		/// <returns></returns>
		public String GetServerRoot()
		{
			// Both credential objects are read once and used on every pass. The two flags record
			// whether each login dialog has already been shown and are passed to DAVAuth from the
			// second prompt on.
			AuthInfomation auth = AuthInfo;

			AuthInfomation ProAuth = ProxyAuth;

			bool authflag = false; //認証が念のため負だった場合の処理のためのフラグ
			bool proflag = false;

			// Each pass builds a new connection and starts over. The loop continues only after a
			// trust failure the user accepts or a credentials dialog closed with OK; every other
			// path returns.
			while(true)
			{
				HttpWebResponse response = null;
				Stream stream = null;
				try
				{
					// Reads ServerPath, which replaces "${user}", and stores the result back in
					// the field without a trailing slash.
					serverpath = WebDAVConnection.RemoveLastSlash(ServerPath);

					XmlDocument root = new XmlDocument();
					XmlNode multistatus = null;
					WebDAVConnection con = null;
					if(UseProxy)
					{
						// The proxy is rebuilt from ProxyAddress on each pass rather than taken
						// from the proxy field. Credentials are attached only when a proxy user
						// name is set.
						WebProxy webProxy = new WebProxy(ProxyAddress);
						if(ProxyAuth.UsrAcc.Length > 0)
							webProxy.Credentials = new NetworkCredential(ProAuth.UsrAcc,ProAuth.Password);
						
						con = new WebDAVConnection(Policy,log,webProxy);
					}
					else
					{
						con = new WebDAVConnection(Policy,log);
					}
					// Server credentials are added only for a non-empty account name; an empty
					// name connects without them.
					if(auth.UsrAcc.Length > 0)
						con.AddCredential(auth);
					if(!con.IsDAVServer(serverpath))
					{
						MessageBox.Show(ResourceMessage.GetMessage(typeof(SettingFile), 7),
											ResourceMessage.GetMessage(typeof(SettingFile), 8),
											MessageBoxButtons.OK,
											MessageBoxIcon.Error);
						return null;
					}
					if(con.IsProself(serverpath))
					{
						string tmp = WebDAVConnection.RemoveLastSlash(serverpath);
						if(tmp.Split('/').Length == 3)
						{
							MessageBox.Show(ResourceMessage.GetMessage(typeof(SettingFile), 9),
											ResourceMessage.GetMessage(typeof(SettingFile), 10),
											MessageBoxButtons.OK,
											MessageBoxIcon.Error);
							return null;
						}

					}

					// Reads the collection properties and parses the XML reply. Elements are
					// matched by local name, so any namespace prefix is accepted.
					response = con.GetCollectionProperty(serverpath);
					stream = response.GetResponseStream();
					root.Load(stream);
					stream.Close();

					foreach(XmlNode node in root.ChildNodes)
					{
						if(node.LocalName == "multistatus")			multistatus = node;
					}
					if(multistatus != null)
					{
						if(multistatus.FirstChild.HasChildNodes)
						{
							foreach(XmlNode res in multistatus.ChildNodes)
							{
								if(res.LocalName != "response")	continue;

								foreach(XmlNode node in res.ChildNodes)
								{
									if(node.LocalName != "href")	continue;

									// Each href is URL-decoded and tested as a suffix of the path;
									// the first response whose href matches decides the root.
									string p = HttpUtility.UrlDecode(node.InnerText);
									//ここですべて厳密な比較を行わないで曖昧な探索をすると問題が起きないはず．
									if((serverpath+"/").EndsWith(p))
									{
										return serverpath.Substring(0,serverpath.Length-p.Length+1) + "/";
									}
									if(serverpath.EndsWith(p))
									{
										return serverpath.Substring(0,serverpath.Length-p.Length) + "/";
									}

								}
							}
						}
					}
					// If no href matches, this exception reaches the general Exception handler,
					// which reports it and returns null.
					throw new Exception(ResourceMessage.GetMessage(typeof(SettingFile), 11));
				}
				catch(TrustFailureException e)
				{
					// If the user accepts the certificate problem, the loop runs again; a refusal
					// returns null.
					if(e.ConformConnectOnSSLWithError(serverpath,Policy)==false)
					{
						return null;
					}
				}
				catch(ConnectFailureException)
				{
					MessageBox.Show(ResourceMessage.GetMessage(typeof(SettingFile), 18),
										ResourceMessage.GetMessage(typeof(SettingFile), 19),
										MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					return null;
				}
				catch(UnauthorizedException)
				{
					/* 認証失敗ということにして認証ウィンドウを開く */
					DAVAuth subWindow = new DAVAuth(auth, authflag,false);
					// Cancel returns null. OK sets the flag and tries again with whatever the
					// dialog left in the credentials.
					if(DialogResult.Cancel == subWindow.ShowDialog())
					{
						return null;
					}
					authflag = true;
				}
				catch(ProxyAuthenticationRequiredException)
				{
					/* 認証失敗ということにして認証ウィンドウを開く */
					DAVAuth subWindow = new DAVAuth(ProAuth, proflag,true);
					// Proxy credentials follow the same flow, tracked by proflag.
					if(DialogResult.Cancel == subWindow.ShowDialog())
					{
						return null;
					}
					proflag = true;
				}
				catch(WebDAVMethodException e)
				{
					// 404 and 403 each get their own message; any other status shows the general
					// WebDAV message with the exception text.
					if(e.StatusCode == HttpStatusCode.NotFound)
						MessageBox.Show(ResourceMessage.GetMessage(typeof(SettingFile), 12),
											ResourceMessage.GetMessage(typeof(SettingFile), 13),
											MessageBoxButtons.OK,
											MessageBoxIcon.Error);
					else if(e.StatusCode == HttpStatusCode.Forbidden)
						MessageBox.Show(ResourceMessage.GetMessage(typeof(SettingFile), 14),
											ResourceMessage.GetMessage(typeof(SettingFile), 15),
											MessageBoxButtons.OK,
											MessageBoxIcon.Error);
					else
					{
						MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 20),e.Message),
											ResourceMessage.GetMessage(typeof(SettingFile), 21),
											MessageBoxButtons.OK,
											MessageBoxIcon.Error);
					}
					return null;
				}
				catch(WebDAVException e)
				{
					MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 20),e.Message),
										ResourceMessage.GetMessage(typeof(SettingFile), 21),
										MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					return null;
				}
				catch(Exception e)
				{
					MessageBox.Show(String.Format(ResourceMessage.GetMessage(typeof(SettingFile), 22),e.Message),
										ResourceMessage.GetMessage(typeof(SettingFile), 23),MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					return null;
				}
				finally
				{
					// Releases the stream and response on every pass, retries included, before the
					// next connection is made.
					if(stream != null)
						stream.Close();
					if(response != null)
						response.Close();
				}
			}

		}
		#endregion

		#region デフォルトファイル取得

		/// <summary>
		/// デフォルトの設定ファイルのパスを返す
		/// </summary>
		/// <returns></returns>
		public static String GetDefaultSettingFilePath()
		{
			// Both default paths use the per-user application data folder plus
			// Constants.APPLICATION_PATH, and differ only in the file name.
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Constants.APPLICATION_PATH + "\\" + Constants.INI_FILE_NAME;
		}
		/// <summary>
		/// デフォルトのsyncinfoファイルのパスを返す
		/// </summary>
		/// <returns></returns>
		public static String GetDefaultSyncInfoFilePath()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + Constants.APPLICATION_PATH + "\\" + Constants.SYNCINFO_FILE_NAME;
		}
		#endregion
	}
}
