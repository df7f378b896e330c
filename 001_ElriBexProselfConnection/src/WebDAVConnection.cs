/*
 * Wraps HttpWebRequest to act as a WebDAV client that sends OPTIONS, MOVE, COPY, DELETE, MKCOL,
 * PROPFIND, PROPPATCH and HEAD requests and hands uploads and downloads to worker thread objects.
 * Every request is built by the private MakeRequest overloads, which attach credentials, the
 * client certificate, HTTP/1.0, the user agent, optional debug headers, stored cookies and the
 * proxy, and can also write an XML body. Each public method then logs the request and response
 * under a lock on typeof(LogManager), saves the response cookies in lastCookie, and routes
 * WebException through WebExceptionProcess, which may throw a typed exception before the method
 * wraps the error in its own. Relative paths get the RequestServer prefix. The first successful
 * OPTIONS probe caches isDAV, isProself and proselfVersion, and IsProself, SetFileExpire, GetMD5
 * and the transfer methods depend on those cached values.
 */
#region usings
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.ComponentModel;
using System.Net.Security;
using System.Security.Cryptography;
using System.Reflection;

using ElriBex.Proself.Connection.Log;
using ElriBex.Proself.Connection.Thread;
using ElriBex.Proself.Connection.Exceptions;
#endregion

namespace ElriBex.Proself.Connection {

	#region WebDAVConnection Class
	/// <summary>
	/// WebDAVConnectionクラスの説明
	/// 
	/// Adds webDAV features to HttpWebRequest
	/// 
	/// </summary>
	public class WebDAVConnection {
		/// <summary>
		/// Sets the process-wide ServicePointManager.DefaultConnectionLimit to 10 every time an
		/// instance is built. Every other constructor chains here, so each new connection object
		/// resets the limit for all HTTP traffic in the process, not only for this instance.
		/// </summary>
		public WebDAVConnection() {
            ServicePointManager.DefaultConnectionLimit = 10;
		}
		/// <summary>
		/// Runs once per AppDomain before the type is first used, so the message resources that
		/// every ResourceMessage.GetMessage call below reads are loaded before any constructor or
		/// static helper executes.
		/// </summary>
		static WebDAVConnection() {
			Constants.LoadResource();
		}
		
		//パブリックプロパティ用
		private NetworkCredential myCredentialCache = new NetworkCredential();
		/// <summary>
		/// Prefix for every path that IsUriFullPath rejects. The RequestServer setter always stores
		/// it with a trailing slash. It stays empty until set, so a relative path like "docs/a.txt"
		/// becomes a bare string that the Uri constructor in MakeRequest rejects, and that surfaces
		/// as CreateConnectionFailException.
		/// </summary>
		private string requestServer = "";

		/// <summary>
		/// Log target used by every method, including WebExceptionProcess. Constructors that take a
		/// LogManager replace it, and the LogManager property can swap it at any time, so it is
		/// shared by whatever calls run on this instance.
		/// </summary>
		private LogManager log = new LogManager();

		/// <summary>
		/// Supplies the optional client certificate that MakeRequest adds to every request. It is
		/// also passed to each UploadThread and DownloadThread. Assigning it through
		/// CertificatePolicy also replaces the process-wide ServicePointManager policy, but this
		/// field initializer does not.
		/// </summary>
		private CustomCertificatePolicy policy = new CustomCertificatePolicy();
        /// <summary>
        /// Becomes true only in IsDAVServer, when a 200 OPTIONS response carries an
        /// X-NG-Proself-Version header. Nothing resets it, so the answer for the first server
        /// probed holds for the life of the instance.
        /// </summary>
        private Boolean isProself = false;
        /// <summary>
        /// Once true, IsDAVServer returns without contacting the server again, even for a different
        /// path. IsProself probes only while this is false.
        /// </summary>
        private Boolean isDAV = false;

        /// <summary>
        /// Assigned as request.Proxy on every request and passed to transfer threads. By default it
        /// is a WebProxy with no address. The proxy-taking constructors replace it, and a null
        /// argument leaves it null, which AddProxyCredential then skips.
        /// </summary>
        private WebProxy proxy = new WebProxy();

        /// <summary>
        /// Holds the cookies from the most recent response of any method that stores them.
        /// MakeRequest sends them back only when the Cookie debug flag is set. Because it is
        /// overwritten on every response, it holds only the last server reply.
        /// </summary>
        private CookieCollection lastCookie = null;
        /// <summary>
        /// Parsed from the X-NG-Proself-Version header during IsDAVServer and otherwise null.
        /// SetFileExpire compares it against 1.21, so it must be filled, through a successful probe
        /// that set isProself, before that comparison runs.
        /// </summary>
        private Version proselfVersion = null;
        #region Constructor
        /// <summary>
        /// 
        /// Connectionクラスを認証情報付きで初期化する。
        /// 接続先が信頼できる証明書であればCertificatePolicyを変更す
        /// ることを検討する必要がある。
        /// 
        /// </summary>
        /// <param name="authInfo">認証情報（UsrAccとPassword）</param>
        public WebDAVConnection(AuthInfomation authInfo)
            : this() {
            // Passes the account through AddCredential, which throws WebDAVException for a null or
            // empty account name or a null password. An empty password is accepted.
            AddCredential(authInfo);
        }
        /// <summary>
        /// 
        /// Connectionクラスをpolicyとlogを指定して初期化する
        /// 
        /// policyの内容に例外が発生する場合がある。詳しくはpolicyクラスの解説を参照にされたし
        /// 
        /// </summary>
        /// <param name="policy">証明書ポリシー</param>
        /// <param name="log">ログ出力先</param>
        public WebDAVConnection(CustomCertificatePolicy policy, LogManager log)
            : this() {
            // The log is assigned before the policy, so anything logged while the policy is
            // applied goes to the caller's log. Setting CertificatePolicy here also replaces
            // ServicePointManager.CertificatePolicy for the whole process.
            this.log = log;
            CertificatePolicy = policy;
        }
        /// <summary>
        /// 
        /// Connectionクラスをproxyとpolicyとlogを指定して初期化する
        /// 
        /// policyの内容に例外が発生する場合がある。詳しくはpolicyクラスの解説を参照にされたし
        /// 
        /// </summary>
        /// <param name="policy">証明書ポリシー</param>
        /// <param name="log">ログ出力先</param>
        public WebDAVConnection(CustomCertificatePolicy policy, LogManager log, WebProxy proxy)
            : this(policy, log) {
            // Replaces the default proxy after the policy and log chain has run. Passing null
            // leaves every later request with request.Proxy = null, and AddProxyCredential then
            // does nothing.
            this.proxy = proxy;
        }
        /// <summary>
        /// 
        /// Connectionクラスをpolicy,log,authInfoを指定して初期化する。
        /// 
        /// policyの内容に例外が発生する場合がある。詳しくはpolicyクラスの解説を参照にされたし
        /// 
        /// </summary>
        /// <param name="policy">証明書ポリシー</param>
        /// <param name="log">ログ出力先</param>
        /// <param name="authInfo">認証情報（UsrAccとPassword）</param>
        public WebDAVConnection(CustomCertificatePolicy policy, LogManager log, AuthInfomation authInfo)
            : this(policy, log) {
            // Credentials are validated and stored after the policy and log are in place, so a bad
            // account throws WebDAVException only after the global certificate policy has already
            // been changed.
            AddCredential(authInfo);
        }
        /// <summary>
        /// 
        /// Connectionクラスをpolicy,log,authInfo,proxyを指定して初期化する。
        /// 
        /// policyの内容に例外が発生する場合がある。詳しくはpolicyクラスの解説を参照にされたし
        /// 
        /// </summary>
        /// <param name="policy">証明書ポリシー</param>
        /// <param name="log">ログ出力先</param>
        /// <param name="authInfo">認証情報（UsrAccとPassword）</param>
        public WebDAVConnection(CustomCertificatePolicy policy, LogManager log, AuthInfomation authInfo, WebProxy proxy)
            : this(policy, log, authInfo) {
            // Same as the three-argument proxy constructor: the proxy is set last, after policy,
            // log and credentials, so it overrides the default WebProxy built by the field
            // initializer.
            this.proxy = proxy;
        }
        #endregion
 		#region プロパティ
        /// <summary>
        /// サーバ名（ポート付きURI）を取得・設定する
        /// ※「http://ルート」「/権限ididididid」を含む。
        /// </summary>
        public string RequestServer {
            get {
                return requestServer;
            }
            set {
                if (value.ToLower().StartsWith("http") || value.ToLower().StartsWith("https")) {
                    if (!value.EndsWith("/")) {
                        requestServer = value + "/";
                    } else {
                        requestServer = value;
                    }
                } else {
                    // A value that does not start with "http" is rejected, and the previous prefix
                    // stays unchanged.
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 1));
                }
            }
        }
        /// <summary>
        /// LogManagerを取得・設定する。
        /// </summary>
        public LogManager LogManager {
            get {
                return log;
            }
            set {
                log = value;
            }
        }
        /// <summary>
        /// CertificatePolicyを取得・設定する。
        /// 設定すると、ServicePointManager(システム)のCertificatePolicyも書き換えられる
        /// 
        /// policyの内容に例外が発生する場合がある。詳しくはpolicyクラスの解説を参照にされたし
        /// </summary>
        public CustomCertificatePolicy CertificatePolicy {
            get {
                return policy;
            }
            set {
                // The policy object is stored both here and in the global
                // ServicePointManager.CertificatePolicy. Every HttpWebRequest in the process, not
                // just those from this class, is then checked by it. The assignment compiles only
                // because CustomCertificatePolicy is usable as the ICertificatePolicy the manager
                // expects.
                policy = value;
                ServicePointManager.CertificatePolicy = value;
            }
        }
        /// <summary>
        /// 関連付けられているproxyを取得する。
        /// </summary>
        public WebProxy Proxy {
            get {
                // Read-only. The proxy can only be chosen through a constructor, though its
                // credentials can still be changed later with AddProxyCredential.
                return proxy;
            }
        }
        #endregion

 		#region メソッド
 		#region private common
        /// <summary>
        /// 
        /// リクエストの直前にUriやメソッドが正当か判断。
        /// 
        /// </summary>
        protected virtual bool CheckRequest() {
            // The only check MakeRequest runs before building a request. It throws WebDAVException
            // when the credential object is null and otherwise returns true. Because it is
            // virtual, a subclass can return false, and MakeRequest turns that into
            // CreateConnectionFailException.
            if (myCredentialCache == null) {
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 2));
            }
            return true;
        }
        /// <summary>
        /// 先頭にhttp:// か　https://が付いているURLのpathはtrueを返す。
        /// </summary>
        public static bool IsUriFullPath(string path) {
            if (path.StartsWith("http://") || path.StartsWith("https://")) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 最後のスラッシュを削除する
        /// /で終わっていない場合はそのまま
        /// </summary>
        public static string RemoveLastSlash(string str) {
            // A null or empty string is rejected with ArgumentException, so any caller passing an
            // empty path gets that exception, or a wrapper of it, from here.
            if (str == null || str == "") {
                throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 3), "str");
            }
            // Removes at most one trailing slash and keeps a lone "/" intact. For example, "a/b/"
            // becomes "a/b", "a//" becomes "a/", and "/" stays "/" because its length is below 2.
            if (!str.EndsWith("/") || str.Length < 2) return str;
            return str.Substring(0, str.Length - 1);
        }

        /// <summary>
        /// Logs a WebException and, for some statuses, converts it into a typed exception.
        /// ConnectFailure, TrustFailure and Timeout always throw; ProtocolError throws only for
        /// 401, 407 and 507. For every other case the method logs and returns normally, and the
        /// caller then throws its own exception. Being virtual and protected, it lets subclasses
        /// change this mapping.
        /// </summary>
        protected virtual void WebExceptionProcess(WebException ex) {
            log.WriteLog("Error ---------------------- \r\n");
            switch (ex.Status) {
                case WebExceptionStatus.ConnectFailure:
                    log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 4));
                    log.WriteLog("\r\n");
                    // An inner WebException is logged by recursing into this method. If the inner
                    // status maps to a typed exception, that exception propagates from the
                    // recursion, and the outer ConnectFailureException is not thrown.
                    if (ex.InnerException != null && ex.InnerException is WebException) {
                        log.WriteLog("Inner Error is ...\r\n");
                        WebExceptionProcess((WebException)ex.InnerException);
                    }
                    log.WriteLog("---------------------------- \r\n");
                    throw new ConnectFailureException();
                case WebExceptionStatus.TrustFailure:
                    log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 30));
                    log.WriteLog("\r\n");
                    log.WriteLog("---------------------------- \r\n");
                    throw new TrustFailureException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 5), ex);
                case WebExceptionStatus.ProtocolError:
                    // ProtocolError is treated as carrying an HttpWebResponse in ex.Response. The
                    // numeric code and its enum name are both logged, for example "404 NotFound".
                    log.WriteLog("Error Status Code : " + (int)((HttpWebResponse)ex.Response).StatusCode + " " + ((HttpWebResponse)ex.Response).StatusCode + "\r\n");
                    log.WriteLog("Error Status Description : " + ((HttpWebResponse)ex.Response).StatusDescription + "\r\n");
                    // Only Unauthorized, ProxyAuthenticationRequired and 507 throw from this
                    // switch. BadRequest, UseProxy, Forbidden, NotFound, MethodNotAllowed and
                    // NotAcceptable only add a message and fall through to the shared log tail,
                    // leaving the caller to decide which exception to raise.
                    switch (((HttpWebResponse)ex.Response).StatusCode) {
                        case HttpStatusCode.BadRequest:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 31));
                            break;
                        case HttpStatusCode.Unauthorized:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 32));
                            log.WriteLog("\r\n");
                            log.WriteLog("---------------------------- \r\n");
                            throw new UnauthorizedException();
                        case HttpStatusCode.UseProxy:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 33));
                            break;
                        case HttpStatusCode.Forbidden:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 34));
                            break;
                        case HttpStatusCode.NotFound:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 35));
                            break;
                        case HttpStatusCode.MethodNotAllowed:
                            log.WriteLog("[" + ((HttpWebResponse)ex.Response).Method + "]　" + ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 36));
                            break;
                        case HttpStatusCode.NotAcceptable:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 37));
                            break;
                        case HttpStatusCode.ProxyAuthenticationRequired:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 38));
                            log.WriteLog("\r\n");
                            log.WriteLog("---------------------------- \r\n");
                            throw new ProxyAuthenticationRequiredException();
                        // 507 is matched by casting the WebDAVStatusCode member declared at the
                        // end of this class, so that enum's numeric values must stay equal to the
                        // HTTP codes.
                        case (HttpStatusCode)WebDAVStatusCode.InsufficientStorage:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 39));
                            log.WriteLog("\r\n");
                            log.WriteLog("---------------------------- \r\n");
                            throw new InsufficientStorageException();
                    }
                    break;
                // A closed connection logs nothing specific. It reaches the shared tail and
                // returns, and the caller wraps it.
                case WebExceptionStatus.ConnectionClosed:
                    break;
                // A timeout always ends in ConnectionTimeOutException after any inner WebException
                // has been logged. A caller's own Timeout-specific handling after this call is
                // therefore never reached.
                case WebExceptionStatus.Timeout:
                    log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 128));
                    log.WriteLog("\r\n");
                    if (ex.InnerException != null && ex.InnerException is WebException) {
                        log.WriteLog("Inner Error is ...\r\n");
                        WebExceptionProcess((WebException)ex.InnerException);
                    }
                    log.WriteLog("---------------------------- \r\n");
                    throw new ConnectionTimeOutException();
            }
            // This tail runs for the ProtocolError codes that did not throw, for ConnectionClosed,
            // and for any other status. It closes the log block and writes the whole exception
            // before returning to the caller.
            log.WriteLog("\r\n");
            log.WriteLog("---------------------------- \r\n");
            log.WriteLog("\r\n");
            log.WriteLog(ex);
        }
        #endregion

 		#region 添付認証情報
 		/// <summary>
 		/// ユーザー名とパスワードを添付する
 		/// </summary>
 		/// <param name="usrAcc">ユーザーアカウント</param>
 		/// <param name="password">ユーザーのパスワード</param>
 		public void AddCredential(string usrAcc, string password) {
 			// Checks are ordered: a null account name, then an empty one, then a null password,
 			// each with its own message. An empty password passes.
 			if (usrAcc == null) {
 				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 40));
 			}
 			if (usrAcc == "") {
 				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 41));
 			}
 			if (password == null) {
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 42));
			}
 			// Overwrites the fields of the single NetworkCredential object instead of creating a
 			// new one. MakeRequest and MakeRequestInsertXml read these fields when each request is
 			// built, so later requests use the new account.
 			myCredentialCache.UserName = usrAcc;
			myCredentialCache.Password = password;
 		}
 		/// <summary>
 		/// AuthInfomationのインスタンスに入っているID/Passwordを添付する。
 		/// </summary>
 		/// <param name="info">Infomationクラス</param>
 		public void AddCredential(AuthInfomation info) {
			// Delegates to the string overload, so the same null and empty rules apply to
			// info.UsrAcc and info.Password.
			AddCredential(info.UsrAcc, info.Password);
		}
 		/// <summary>
 		/// AuthInfomationのインスタンスに入っているID/Passwordを中継機認証情報としてついかする。
 		/// </summary>
 		/// <param name="info">Infomationクラス</param>
 		public void AddProxyCredential(AuthInfomation info){
 			// When the proxy is null the call does nothing and reports no error. Otherwise it
 			// replaces any earlier proxy credentials with a new NetworkCredential.
 			if(proxy != null){
 				proxy.Credentials = new NetworkCredential(info.UsrAcc,info.Password);
 			}
 		}
 		#endregion
 		#endregion
 		#region リクエストの作成
 		/// <summary>
        /// リクエストを作る
		/// </summary>
		/// <param name="requestUri">リクエスト先アドレス</param>
		/// <param name="method">WebDAVメソッド</param>
		/// <returns>HttpWebRequest</returns>
		private HttpWebRequest MakeRequest(string requestUri, string method) {
			#region リクエストの前にリクエスト先と認証情報をチェック
			// The base builder that every other request goes through. The order is: check the
			// state, encode the address, create the request, then attach credentials, the
			// certificate, the method, the protocol version, the user agent, debug headers,
			// cookies and the proxy. Last, PROPFIND gets its timeout. Nothing is sent here; the
			// caller or MakeRequestInsertXml opens the connection.
			if(!CheckRequest()) {
				throw new Exceptions.CreateConnectionFailException(requestUri, method, null , null);
			}
			#endregion 

			// Throws ArgumentException for a null or empty address before anything is built. It
			// sits outside the try, so this exception reaches the caller unwrapped rather than as
			// CreateConnectionFailException.
			RemoveLastSlash(requestUri);
			try {
				HttpWebRequest request;


                string encodedRequestUri = URLEncode(requestUri);
                request = (HttpWebRequest)HttpWebRequest.Create(new Uri(encodedRequestUri));

				// A fresh NetworkCredential has empty user name and password, so a connection that
				// never received AddCredential sends no Credentials at all. Setting either value
				// is enough to attach the whole object.
				if (myCredentialCache.UserName != "" || myCredentialCache.Password != "") {
					request.Credentials = myCredentialCache;
				}

                //add client cert
                if (policy.ClientCertificate != null)
                {
                    // The certificate comes from the current policy at build time, so changing
                    // CertificatePolicy affects only requests built afterwards.
                    request.ClientCertificates.Add(policy.ClientCertificate);
                }
				
				request.Method = method;
                // Every method is sent as HTTP/1.0, including the body-carrying PROPFIND and
                // PROPPATCH requests built through MakeRequestInsertXml.
                request.ProtocolVersion = new Version(1, 0); // Set the version of HTTP.

                #region "Origial Header Configuration"

                Assembly asm = Assembly.GetExecutingAssembly();
                Version asmVer = asm.GetName().Version;
				request.UserAgent = "Proself-Client/"+asmVer.ToString();

				//Client Dependent Option

                if (DebugFlag[(int)DebugFlagType.UserAgent] == true)
                {
				    // Replaces the assembly-based agent with a fixed alternative string. DebugFlag
				    // is static, so this affects every instance in the process.
				    request.UserAgent = "Microsoft Data Access Internet Publishing Provider DAV";
                }

                // The language headers are added only when the ContentLanguage debug flag is set.
                // Both go on the same request, so both appear together or not at all.
                if (DebugFlag[(int)DebugFlagType.ContentLanguage] == true)
                {
				    request.Headers.Add("Content-Language","en-us");
				    request.Headers.Add("Accept-Language","ja, en-us;q=0.2");
                }

                if (DebugFlag[(int)DebugFlagType.Pragma] == true)
                {
				    request.Headers.Add("Pragma","no-cache");
                }

                if (DebugFlag[(int)DebugFlagType.Translate] == true)
                {
				    // Sends "Translate: f" when its debug flag is set.
				    request.Headers.Add("Translate","f");
                }

                // Stored cookies are replayed only with the Cookie flag set and only after a
                // previous response stored some. Each request gets a new CookieContainer holding
                // just the last response's cookies.
                if (DebugFlag[(int)DebugFlagType.Cookie] == true)
                {
                    if (lastCookie != null)
                    {
                        request.CookieContainer = new CookieContainer();
                        request.CookieContainer.Add(lastCookie);
                    }
                }
                #endregion
                // Assigned after the headers. A null proxy field sets request.Proxy to null, so
                // the request goes out with no proxy.
                request.Proxy = proxy;

				// PROPFIND requests get a 20-second timeout. Other methods keep the HttpWebRequest
				// default of 100 seconds unless the caller changes it; IsDAVServer later sets 10
				// seconds and FileMove sets -1.
				if (method == "PROPFIND") {
					request.Timeout = 20000;
				}
				return request;
			} catch(WebException e) {
				// WebExceptionProcess may already throw a typed exception. Only when it returns is
				// the error logged again and wrapped in CreateConnectionFailException with the
				// requested address and method.
				WebExceptionProcess(e);
                log.WriteLog(e);
				throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
            } catch (ArgumentNullException e) {
                // ArgumentNullException has to be caught before ArgumentException because it
                // derives from it. Both, along with NotSupportedException, SecurityException and
                // UriFormatException, end in the same CreateConnectionFailException message.
                log.WriteLog(e);
                throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
            } catch (ArgumentException e) {
                log.WriteLog(e);
                throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
            } catch (NotSupportedException e) {
                log.WriteLog(e);
                throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
			} catch(System.Security.SecurityException e) {
                log.WriteLog(e);
                throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
			} catch(UriFormatException e) {
                // UriFormatException is the usual failure here, for example when a relative path
                // is combined with an empty RequestServer and gives "docs/a.txt", which has no
                // scheme.
                log.WriteLog(e);
                throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 6), e, requestUri, method, null , null);
			}
		}
		/// <summary>
		/// リクエストを作る
		/// </summary>
		/// <param name="requestUri">リクエスト先アドレス</param>
		/// <param name="method">WebDAVメソッド</param>
		/// <param name="headers">名前・値対のHTTPヘッダーのコレクション</param>
		/// <returns>HttpWebRequest</returns>
		private HttpWebRequest MakeRequest(string requestUri,string method,NameValueCollection headers) {
			#region 適切な変数かどうかチェック
			try {
				// Builds the base request first, then copies every name/value pair into its
				// headers. Headers must go in before any request stream is opened.
				HttpWebRequest request = MakeRequest(requestUri,method);
				// A null collection raises ArgumentNullException, which is wrapped below. A
				// restricted header name makes WebHeaderCollection throw ArgumentException, which
				// is not caught here and so reaches the public method's own ArgumentException
				// handler.
				request.Headers.Add(headers);
				return request;
			}catch(ArgumentNullException e) {
				// The header collection is attached to the exception, so a caller can see which
				// Destination, Depth or custom header was being sent.
				throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 7), e, requestUri, method, null ,  headers);
			}catch(NotSupportedException e) {
				throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 8), e, requestUri, method, null ,  headers);
			}
			#endregion
		}
		/// <summary>
		/// 
		/// リクエストを作る
		/// 
		/// </summary>
		/// <param name="requestUri">リクエスト先アドレス</param>
		/// <param name="method">WebDAVメソッド</param>
		/// <param name="xmlBody">資源に加えられた変更の記述</param>
		/// <returns>HttpWebRequest</returns>
		private HttpWebRequest MakeRequest(string requestUri,string method,string xmlBody) {
			// No header overload is involved, so only the base headers plus the Authorization and
			// Content-Type set by MakeRequestInsertXml go out with this body.
			HttpWebRequest request=MakeRequest(requestUri,method);
			return MakeRequestInsertXml(request,xmlBody);
		}
		/// <summary>
		/// 入力ストリームにXMLを入れる
		/// </summary>
		/// <param name="request"></param>
		/// <param name="xmlBody"></param>
		/// <returns></returns>
		private HttpWebRequest MakeRequestInsertXml(HttpWebRequest request,string xmlBody) {
			#region 認証情報がある場合はヘッダーに加えておきます
		    // Writes the XML body, and sending the body also opens the connection. That is why a
		    // WebException from connecting can arise here rather than at GetResponse.
		    Stream stream=null;
			try {
				// When an account name is set, a Basic Authorization header is added up front in
				// addition to request.Credentials. The text "user:password" is converted with
				// Encoding.Default and then Base64. For example, "u:p" gives bytes 75 3A 70, which
				// encode to "dTpw".
				if (myCredentialCache.UserName != null && myCredentialCache.UserName != "") {
					string cycle = myCredentialCache.UserName+":"+myCredentialCache.Password;
					byte[] buf = Encoding.Default.GetBytes(cycle);
					string cred = Convert.ToBase64String(buf);
					request.Headers.Add("Authorization", "Basic "+cred);
				}
				#endregion
				#region ファイルストリーム作成
				
				// ContentLength is the UTF-8 byte count, not the character count. For example, "é"
				// counts as 2. It must be set before GetRequestStream, because the length cannot
				// be changed once the stream is open. An empty body gives length 0 and still opens
				// the stream.
				request.ContentType = "text/xml";
				byte[] outStream = System.Text.Encoding.UTF8.GetBytes(xmlBody);
				request.ContentLength = outStream.Length ;
				stream = request.GetRequestStream();
				stream.Write(outStream, 0, outStream.Length);
			    stream.Close();
			    // Clearing the variable after the explicit Close keeps the finally block from
			    // closing the stream a second time. That block only acts on the failure path.
			    stream = null;
				return request;
				#endregion
			} catch (WebException w) {
                //Error Log
				lock(typeof(LogManager)) {
                    // The request is logged under the shared lock before the error is classified,
                    // so the failing request's details appear next to the error text.
                    log.WriteLog(request);
					WebExceptionProcess(w);
				}
				// Reached only when WebExceptionProcess returned without throwing. The caller then
				// receives the original WebException and handles it in its own WebException
				// branch.
				throw w;
			} finally {
				// Closes the request stream only when writing failed partway. On success the
				// variable was already cleared.
				if (stream != null) {
                    stream.Close();
				}
			}
		}
		/// <summary>
		/// リクエストを作る
		/// </summary>
		/// <param name="requestUri">リクエスト先アドレス</param>
		/// <param name="method">WebDAVメソッド</param>
		/// <param name="xmlBody">資源に加えられた変更の記述</param>
		/// <param name="headers">名前・値対のHTTPヘッダーのコレクション</param>
		/// <returns>HttpWebRequest</returns>

		private HttpWebRequest MakeRequest(string requestUri,string method,string xmlBody,NameValueCollection headers) {
			#region 適切な変数かどうかチェック、HttpWebRequestクラスの作成
			// A null body is rejected up front, but an empty string is allowed and sent with
			// length 0. The ContentLength debug flag relies on that for PROPFIND.
			HttpWebRequest request=null;
			if (xmlBody == null) {
				throw new Exceptions.CreateConnectionFailException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 43), requestUri, method, xmlBody , headers);
			}
			try {
                // The headers are added first because request headers cannot be changed once
                // MakeRequestInsertXml has opened the request stream.
                request = MakeRequest(requestUri, method, headers);
                return  MakeRequestInsertXml(request, xmlBody);
				#endregion
			}catch(Exceptions.CreateConnectionFailException e) {
				throw e;
			}
			
		}
 		#endregion
 		#region WebDAVメソッド(RFC2518)
 		#region WebDAVクラス対応プロパティ
 		/// <summary>
        /// サーバがWebDAVが使用できるかどうかを確かめる。
 		/// </summary>
 		/// <param name="path">パス</param>
 		/// <returns>WebDAVであればTrue/できなければFalse</returns>
        public virtual Boolean IsDAVServer(string path) {
            // The result is cached. After the first true answer, later calls, even for other
            // servers or paths, return at once without any network traffic.
            if (isDAV) {
                return true;
            }
            HttpWebResponse response = null;
 			try {
 				// The path goes to MakeRequest unchanged, without the RequestServer prefix, so it
 				// must be an absolute URL. FileDownload passes a resolved URL for that reason.
 				HttpWebRequest request = MakeRequest(path,"OPTIONS");
                lock (typeof(LogManager)) {
			    	log.WriteLog(request);
                }
                // OPTIONS gets a 10-second timeout, overriding the 100-second default set when the
                // request was built.
                request.Timeout = 10000;
				response = (HttpWebResponse)request.GetResponse();
                // Even this probe updates lastCookie, so a session cookie set during OPTIONS can
                // be replayed on later requests when the Cookie flag is on.
                lastCookie = response.Cookies;
			    lock(typeof(LogManager)) {
			    	log.WriteLog(response);
			    }
                // Only a 200 reply is inspected. Any other success status returns false and caches
                // nothing, so the next call probes again.
                if (response.StatusCode == HttpStatusCode.OK) {
                    for (int i = 0; i < response.Headers.Count; i++) {
                        // Header names are compared with exact case, so "DAV" must arrive in that
                        // spelling to be recognized.
                        if (response.Headers.GetKey(i) == "DAV") {
                            // Any value containing the character "1" counts as DAV class 1. For
                            // example, "1, 2" sets isDAV, while "2" alone does not.
                            if (response.Headers.Get(i).IndexOf("1") >= 0) {
                                isDAV = true;
                            }
                        } else if (response.Headers.GetKey(i) == "X-NG-Proself-Version") {
                            //Check Version
                            proselfVersion = new Version(response.Headers.Get(i));
                            // The version header is read independently of the DAV header, so
                            // isProself can become true while isDAV stays false. A value the
                            // Version constructor cannot parse throws outside the WebException
                            // handler.
                            isProself = true;
                        }
                    }
                    // Returns the flag rather than a local result, so a 200 reply with no DAV
                    // header returns false and leaves the next call free to probe again.
                    return isDAV;
                }
                return false;
		    }catch(WebException e) {
                // If WebExceptionProcess throws, for example UnauthorizedException, that reaches
                // the caller. Otherwise the failure becomes OptionsException carrying the path.
                WebExceptionProcess(e);
                throw new Exceptions.OptionsException(path, e.Message, e);
	 		} finally{
                // The response is closed in every case. The cached flags are already set by then,
                // so nothing depends on the response staying open.
                if (response != null) response.Close();
		    }
		}
        /// <summary>
        /// サーバがProSelfが使用できるかどうかを確かめる。
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>ProSelfであればTrue/できなければFalse</returns>
        public virtual Boolean IsProself(string path) {
            // Probes only while isDAV is false. Once a server has answered with a DAV header but
            // no version header, IsProself keeps returning false without asking again.
            if (!isDAV) IsDAVServer(path);
            return isProself;
        }
 		#endregion
 		#region ファイル共通
 		/// <summary>
 		/// ファイルを移動させる。
 		/// </summary>
 		/// <param name="fromFile">移動元ファイル(フルパス)</param>
 		/// <param name="toFile">移動先ファイル(フルパス)</param>
 		/// <returns>実行結果 true = 成功 / false = 失敗</returns>
 		public virtual Boolean FileMove(string fromFile, string toFile) {
 			// The default refuses to replace an existing target; the request sends "Overwrite: F".
 			return FileMove(fromFile, toFile, false);
		}
 		/// <summary>
		/// ファイルを移動させる。<br>
 		/// overWrite == false　-> Object already Exist</br>
 		/// </summary>
		/// <param name="fromFile">移動元ファイル(フルパス)</param>
		/// <param name="toFile">移動先ファイル(フルパス)</param>
		/// <param name="overWrite">上書きするかどうかTrue上書きする/Falseしない</param>
		/// <returns>実行結果 true = 成功 / false = 失敗</returns>
		public virtual Boolean FileMove(string fromFile, string toFile, Boolean overWrite) {
			#region ローカル変数
			HttpWebRequest request = null;
			HttpWebResponse responce = null;

			NameValueCollection headers;
			#endregion
			#region 適切な変数かどうかチェック、NameValueCollectionの作成
			try {
                // These checks throw inside the try, so an empty or null argument ends up as
                // WebDAVException with message 12 instead of the raw ArgumentNullException.
                if (fromFile == null || fromFile == "") {
                    throw new ArgumentNullException("fromFile", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 9));
                }
                if (toFile == null || toFile == "") {
                    throw new ArgumentNullException("toFile", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 9));
                }
                // Compares the raw strings. "a.txt" and RequestServer + "a.txt" point to the same
                // resource but are not equal, so they pass this check.
                if (fromFile == toFile) {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 10), "fromFile , toFile");
                }

				RemoveLastSlash(fromFile);
				RemoveLastSlash(toFile);
				headers = new NameValueCollection();
				string destination = "";
				// An absolute target is used as is, and a relative one is resolved against
				// RequestServer. The MOVE request itself is resolved the same way below.
				if(IsUriFullPath(toFile))destination = toFile;
				else destination = RequestServer + toFile;

				// The Destination header is encoded with UrlPathEncode alone, while the request
				// address passes through URLEncode, which also escapes '#', '+' and ';'.
				destination = HttpUtility.UrlPathEncode(destination);

				// Destination and Overwrite travel in the header collection, so they are added to
				// the request before it is sent.
				headers.Add("Destination", destination);
				if(overWrite) {
					headers.Add("Overwrite", "T");
				} else {
					headers.Add("Overwrite", "F");
				}
				// The source address gets the same absolute or relative resolution as the
				// destination. MakeRequest then encodes it with URLEncode.
				if(IsUriFullPath(fromFile)) {
					request = MakeRequest(fromFile,"MOVE",headers);
				} else {
					request = MakeRequest(RequestServer + fromFile,"MOVE",headers);
				}
				#endregion
				//Setting of Timeout
				request.Timeout = -1;
				// Moveリクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// The request was given Timeout -1 just above, so this call waits without limit
				// for the MOVE reply. The shared lock is held only while logging, not during the
				// wait.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}
				//ステータスコードをチェック、[201]か[204]で成功
				if ( responce.StatusCode == HttpStatusCode.Created || responce.StatusCode == HttpStatusCode.NoContent ) {
					// Only 201 and 204 count as success. Any other success status, such as 207,
					// ends in WebDAVException with message 11.
					return(true);
				} else {
					throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 11));

				}

			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				// Argument, ProtocolViolation and InvalidOperation failures all become
				// WebDAVException with message 12, with the original exception kept as inner.
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 12),e) ;
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 12),e) ;
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 12),e) ;
			//エラー処理、アクセス時例外
			}catch(WebException e) {
				// The message starts empty and stays empty for status codes not listed in the
				// switch, so the thrown WebDAVException can carry an empty reason.
				string reason = "";
				// Typed exceptions for timeout, connect, trust, 401, 407 and 507 are thrown from
				// inside this call, so only the remaining statuses reach the code below.
				WebExceptionProcess(e);
				if (e.Status == WebExceptionStatus.Timeout) {
					log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 44));
				}
				if(e.Response != null) {
					// Forbidden, NotFound, Conflict, PreconditionFailed and BadGateway each map to
					// their own message. The message is logged before it is thrown.
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					switch (status) {
						case HttpStatusCode.Forbidden:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 13);
							break;
						case HttpStatusCode.NotFound:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 14);
							break;
						case HttpStatusCode.Conflict:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 15);
							break;
	
						case HttpStatusCode.PreconditionFailed:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 16);
							break;

						case HttpStatusCode.BadGateway:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 17);
							break;
							
					
					}
					log.WriteLog(reason);
				}
				else {
					// With no response, for example a name-resolution failure that
					// WebExceptionProcess did not map, the framework's own text becomes the
					// reason.
					reason = e.Message;
				}
				throw new Exceptions.WebDAVException(reason,e) ;
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 12),e) ;
			} finally {
                // The success response is closed here after the return value is decided, so a true
                // result does not leave an open connection behind.
                if (responce != null) responce.Close();

			}
		}
		/// <summary>
 		/// ファイルをコピーする。
 		/// </summary>
 		/// <param name="fromFile">copy Source</param>
 		/// <param name="toFile">copy Destination</param>
        public virtual void FileCopy(string fromFile, string toFile) {
 			// The boolean result is discarded. Callers of this overload learn of failure only
 			// through the WebDAVException thrown by the three-argument form.
 			FileCopy(fromFile, toFile, false);
		}
 		/// <summary>
 		/// ファイルをコピーする。
 		/// 
 		/// overWrite == false　-> Object already Exist
 		/// </summary>
 		/// <param name="file1">copy Source</param>
 		/// <param name="file2">copy Destination</param>
 		/// <param name="overWrite">上書きするかどうかtrueなら上書きする/falseしない</param>
        public virtual Boolean FileCopy(string file1, string file2, Boolean overWrite) {
			#region ローカル変数
			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			NameValueCollection headers;
			#endregion
			#region 適切な変数かどうかチェック
			// Validation runs inside the try, so bad arguments become WebDAVException with message
			// 19, the same message used for protocol and invalid-operation failures.
			try {
                if (file1 == null || file1 == "") {
                    throw new ArgumentNullException("file1", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 9));
                }
                if (file2 == null || file2 == "") {
                    throw new ArgumentNullException("file2", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 9));
                }
                // As in FileMove, identical raw strings are refused, while differently written
                // paths to the same resource pass.
                if (file1 == file2) {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 10), "file1 , file2");
                }
				//destinationヘッダの作成
				headers = new NameValueCollection();
				string destination = "";
				if(IsUriFullPath(file2))destination = file2;
				else destination = RequestServer + file2;

				// The copy target is encoded with UrlPathEncode, the same as FileMove's
				// Destination. No timeout override is applied, so COPY uses the 100-second
				// default.
				destination = HttpUtility.UrlPathEncode(destination);

				headers.Add("Destination", destination);
				if(overWrite) {
					headers.Add("Overwrite", "T");
				} else {
					headers.Add("Overwrite", "F");
				}
				if(IsUriFullPath(file1)) {

					request = MakeRequest(file1, "COPY", headers);
				} else {
					request = MakeRequest(RequestServer+file1, "COPY", headers);
				}
				#endregion
				// Copyリクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// The response cookies are stored before the status check, so even a rejected COPY
				// updates lastCookie.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

				//ステータスコードをチェック、[201]か[204]で成功
				if (responce.StatusCode == HttpStatusCode.Created || responce.StatusCode == HttpStatusCode.NoContent) {
					return(true);
				}
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 18));

			
				#region 例外処理
			//エラー処理、発行時例外

			}catch(ArgumentNullException e) {
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 19),e) ;
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 19),e) ;
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 19),e) ;

			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				string reason = "";

				WebExceptionProcess(e);
				// Uses the same five-status mapping as FileMove with its own message numbers.
				// Unlisted statuses leave the reason empty.
				if(e.Response != null) {
					switch (((HttpWebResponse)e.Response).StatusCode) {
						case HttpStatusCode.Forbidden:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 20);
							break;
						case HttpStatusCode.NotFound:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 21);
							break;
						case HttpStatusCode.Conflict:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 22);
							break;
	
						case HttpStatusCode.PreconditionFailed:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 23);
							break;

						case HttpStatusCode.BadGateway:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 24);
							break;
							
					
					}
					log.WriteLog(reason);
				}
				else {
					reason = e.Message;
				}
				throw new Exceptions.WebDAVException(reason,e) ;
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 19),e) ;
			} finally {

                // Only the response is closed. The request holds no open stream because COPY
                // carries no body.
                if (responce != null) responce.Close();

			}
			#endregion
		}
 		/// <summary>
 		/// ファイルを削除する。
 		/// </summary>
 		/// <param name="file">削除ファイル(フルパス)</param>
 		/// <returns>実行結果 true = 成功 / false = 失敗</returns>
 		public virtual Boolean FileRemove(string file) {
			#region ローカル変数
			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
                // An empty path throws ArgumentException inside the try, which the
                // ArgumentException branch turns into DeleteMethodException with message 48.
                if (file == null || file == "") {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 45), "file");
                }
				if (IsUriFullPath(file)) {
					request = MakeRequest(file,"DELETE");
				} else {
					request = MakeRequest(RequestServer + file,"DELETE");
				}
			#endregion
				// Deleteリクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// DELETE keeps the default 100-second timeout; only PROPFIND, OPTIONS and MOVE
				// change it in this class.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

				//ステータスコードをチェックし、[204]で成功
				if (responce.StatusCode == HttpStatusCode.NoContent) {
					// Only 204 counts as success. A 200 with a body, or any other success status,
					// ends in DeleteMethodException carrying the path.
					return(true);
				}
				throw new Exceptions.DeleteMethodException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 46));

			

				#region エラー処理、発行時/アクセス時例外
				//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.DeleteMethodException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 47),e) ;
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.DeleteMethodException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 48),e) ;
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.DeleteMethodException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 49),e) ;

			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				// Every error type here becomes DeleteMethodException with the path, so callers
				// can catch one type for all delete failures.
				string reason = "";
				WebExceptionProcess(e);
				// ステータスコードで切り分け
				if(e.Response != null) {
					switch (((HttpWebResponse)e.Response).StatusCode) {
						case HttpStatusCode.Forbidden:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 25);
							break;
						case HttpStatusCode.NotFound:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 26);
							break;
						case HttpStatusCode.Conflict:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 27);
							break;
	
						case HttpStatusCode.PreconditionFailed:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 28);
							break;

						case HttpStatusCode.BadGateway:
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 29);
							break;
										
					
					}
					log.WriteLog(reason);
				}
				else {
					reason = e.Message;
				}
				// The reason is empty for statuses outside the five listed cases, and is e.Message
				// when there was no response at all.
				throw new Exceptions.DeleteMethodException(file,reason,e) ;
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.DeleteMethodException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 50),e) ;
			} finally {

                if (responce != null) responce.Close();

			}
			#endregion
		}
 		#endregion
 		#region ファイルのアップロード・ダウンロード
 		/// <summary>
        /// ファイルをアップロードする
 		/// </summary>
 		/// <param name="file">ファイル(フルパス)</param>
        /// <param name="path">アップアドレス</param>
        /// <returns>UploadThreadクラス</returns>
        public virtual UploadThread FileUpload(string file, string path, long startbytes, Boolean enableResume) {
            // An end value of -1 is passed through to UploadThread for this overload.
            return FileUpload(file, path, startbytes, -1, enableResume);
        }

 		/// <summary>
        /// ファイルをアップロードする
 		/// </summary>
 		/// <param name="file">ファイル(フルパス)</param>
        /// <param name="path">アップアドレス</param>
        /// <param name="startbytes">開始バイト(アップロード側)</param>
        /// <returns>UploadThreadクラス</returns>
        public virtual UploadThread FileUpload(string file, string path, long startbytes, long endbytes, Boolean enableResume) {
 			// Only argument failures are wrapped here. The IsProself probe on this thread can
 			// raise OptionsException, CreateConnectionFailException or a typed error from
 			// WebExceptionProcess, and those reach the caller directly.
 			try {
                //Dictionaryの作成
                NameValueCollection table = new NameValueCollection();
                // The collection maps the local file name to the target path, with exactly one
                // entry per call.
                table.Add(file, path);
                //OKなら結果はUploadThreadに入れて返す
                UploadThread upload = new UploadThread(table, startbytes, endbytes, policy,log,myCredentialCache,proxy,IsProself(path),enableResume);
                // IsProself(path) is evaluated synchronously on the caller's thread, so path must
                // be an absolute URL. The cached server type is handed to the worker before it
                // starts.
                System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(upload.Run));
                thread.Name = "OblaNexFileUpload";
                upload.Thread = thread;
                // The worker is a foreground thread by default, so the process keeps running until
                // the upload ends. The Thread is stored on the returned object before Start, so
                // the caller can observe or join it.
                thread.Start();
                return upload;

				#region 例外処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 51),e);

			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 52),e);
			}
			
			
			#endregion
		}
 		/// <summary>
 		/// ファイルをダウンロードする
 		/// </summary>
 		/// <param name="downFile">ダウンロード先(フルパス)</param>
        /// <param name="srcFile">ダウンロードファイル(フルパス)</param>
        /// <returns>DownloadThreadクラス</returns>
        public virtual DownloadThread FileDownload(string downFile, string srcFile, long startBytes) {
            // Passes an end value of -1, so only the start offset is chosen here.
            return FileDownload(downFile, srcFile, startBytes, -1);
        }

 		/// <summary>
 		/// ファイルをダウンロードする
 		/// </summary>
 		/// <param name="downFile">ダウンロード先(フルパス)</param>
        /// <param name="srcFile">ダウンロードファイル(フルパス)</param>
        /// <returns>DownloadThreadクラス</returns>
        public virtual DownloadThread FileDownload(string downFile, string srcFile, long startBytes, long endBytes) {
			// Runs outside the try, so a null credential object reaches the caller as
			// WebDAVException rather than the wrapped message used below.
			CheckRequest();
			try {
                // The local target and the source are both required. Either one empty or null
                // throws ArgumentException, which becomes WebDAVException with message 58.
                if (downFile == null || downFile == "") {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 55), "downFile");
                }
                if (srcFile == null || srcFile == "") {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 56), "srcFile");
                }
                //OKなら結果はDownloadThreadに入れて返す
                string url = IsUriFullPath(srcFile) ? srcFile : RequestServer + srcFile;
                // The source is resolved to a full URL before both the probe and the worker use
                // it. For example, "docs/a.txt" becomes RequestServer + "docs/a.txt".
                DownloadThread download = new DownloadThread(downFile,url,startBytes, endBytes, policy,log,myCredentialCache,proxy,IsProself(url));
                System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(download.Run));
                thread.Name = "OblaNexFileDownloadThread";
                download.Thread = thread;
                // The download starts before the method returns, on a separate foreground thread.
                // Progress and completion are observed through the returned object, not through
                // this call.
                thread.Start();
                return download;

				#region 例外処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 57),e);

			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 58),e);
			}
			
			
			#endregion
		}
        /// <summary>
        /// ファイルをダウンロードする
        /// </summary>
        /// <param name="downFile">ダウンロード先(フルパス)</param>
        /// <param name="srcFile">ダウンロードファイル(フルパス)</param>
        /// <returns>DownloadThreadクラス</returns>
        public virtual DownloadThread FileDownload(string downFile, string srcFile) {
            // Downloads from byte 0 to -1, passing through the four-argument form's checks and
            // thread start.
            return FileDownload(downFile, srcFile, 0);
        }

 		#endregion
 		#region コレクション
        /// <summary>
        /// コレクションを作る
        /// </summary>
        /// <param name="directory">作るディレクトリ</param>
        public virtual void FileMakeDirectory(string directory) {
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			#endregion
			#region 適切なUri,fileのチェック
			// MKCOL has no status check on success. Any reply the framework returns without
			// throwing, 201 or otherwise, counts as a created directory.
			try {
				// ファイルの制御

                if (directory == null || directory == "") {
                    // An empty path is wrapped as MkColException with message 61 by the
                    // ArgumentException branch below.
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 59), "file");
                }
                if (IsUriFullPath(directory)) {
                    request = MakeRequest(directory, "MKCOL");
                } else {
                    request = MakeRequest(RequestServer + directory, "MKCOL");
                }
				#endregion
				// MkColリクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// Status codes of 400 and above arrive as WebException with ProtocolError status.
				// That is the only path by which a failed MKCOL is detected.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

				#region エラー処理
				//エラー処理、発行時例外

			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.MkColException(directory,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 60),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.MkColException(directory,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 61),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.MkColException(directory,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 62),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				string reason = "";
                WebExceptionProcess(e);
				if(e.Response != null) {
					// ステータスコードで切り分け
					switch (((HttpWebResponse)e.Response).StatusCode) {
						// 存在しないDirectoryへのRequest
						case HttpStatusCode.Forbidden:
							// A 403 is the case named above as a request into a directory that
							// does not exist.
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 63);
							break;
                        case HttpStatusCode.MethodNotAllowed:
                            // For 405 the directory name is placed in front of the message. The
                            // message is logged once at the end, like the other reasons.
                            reason = directory + ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 64);
							break;
					
						// 中間の際に見つからないコレクションがあり、作成出来なかった場合
						case HttpStatusCode.Conflict:
							// 409 means a parent collection in the path is missing, so the new
							// collection could not be created.
							reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 65);
							break;
                        // URI先がリソースをサポートしておらず、PUTできない。
                        case HttpStatusCode.UnsupportedMediaType:
                            // A 415 reply is mapped to its own message.
                            reason = ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 66);
                            break;
					}
				} else {
					reason = e.Message;
				}
				// The reason is logged once for every WebException path, even when it is empty for
				// an unlisted status.
				log.WriteLog(reason);
				throw new Exceptions.MkColException(directory,reason,e) ;
			}catch(InvalidOperationException e) {
				log.WriteLog(e);
				throw new Exceptions.MkColException(directory,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 67),e);
                #endregion
			//最後に閉じておく
            } finally {
                // The finally block logs the request and response again, so a successful MKCOL
                // appears twice in the log: once under the lock in the try, and once here without
                // it.
                if (request != null) log.WriteLog(request);
                if (responce != null) {
				    log.WriteLog(responce);
                    responce.Close();
                }


			}
		}
 		/// <summary>
        /// コレクションに入っているファイルなどのプロパティをリストアップする
 		/// </summary>
 		/// <param name="file">ファイル(フルパス)</param>
        public virtual void GetItemPropertyList(string file) {
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			Stream res = null;
			Stream response = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
                if (file == null || file == "") {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 68), "file");
                }

				// Asks only for property names, not values. The response body is written to the
				// log as UTF-8 text, and the method returns nothing to the caller.
				string mesg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
				mesg += "<D:propfind xmlns:D=\"DAV:\">";
				mesg += "<D:propname/>" ;
				mesg += "</D:propfind>";
				if(IsUriFullPath(file)) {
					// The body goes through MakeRequestInsertXml, so the connection opens while
					// the body is written, and the 20-second PROPFIND timeout applies. No Depth
					// header is added, so the server's default depth applies.
					request =  MakeRequest(file,"PROPFIND",mesg);
				}else{
					request =  MakeRequest(RequestServer+file,"PROPFIND",mesg);
				}

				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}
				// ストリームに格納
				response = responce.GetResponseStream();

				// The whole reply is read into memory for logging. The response stream is closed
				// in finally after the reader is done.
				StreamReader sr = new StreamReader(response, Encoding.UTF8);
				log.WriteLog(sr.ReadToEnd());

			
				#region エラー処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 69),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 70),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 71),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					if(status == HttpStatusCode.Forbidden){
						log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 72));
					}
				}
				throw new Exceptions.PropFindException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 73) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 74),e);
			}
			#endregion
			#region 最後に閉じておく
			finally {

                if (request != null) log.WriteLog(request);
                if (responce != null) {
				    log.WriteLog(responce);
                    responce.Close();
                }

                if (res != null) res.Close();

                if (response != null) response.Close();
			}
			#endregion
		}
 		#region プロパティ
 		/// <summary>
 		/// ファイルのプロパティをリストアップして返す。
 		/// このメソッドは 
 		/// "作成日時"/"ファイル名"/"ファイルタイプ(File or Dir)"/"パス"/"バージョンコード"/"サイズ","格納日時"の配列になります。
 		/// </summary>
 		/// <param name="file">ファイル(フルパス)</param>
        public virtual Stream GetItemProperty(string file) {
 			#region ローカル変数
			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			Stream response = null;
			#endregion
			#region 適切な変数かどうかチェック
			// Asks for all properties of the resource with no Depth header. The caller receives
			// the raw multistatus XML stream and parses it.
			try {
                if (file == null || file == "") {
                    throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 75), "file");
                }

                string mesg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
                mesg += "<D:propfind xmlns:D=\"DAV:\">";
                mesg += "<D:allprop/>";
                mesg += "</D:propfind>";

                // With the ContentLength debug flag set, the body becomes empty and a PROPFIND
                // with length 0 is sent. GetCollectionProperty(string) applies the same switch.
                if (DebugFlag[(int)DebugFlagType.ContentLength]) {
                    mesg = ""; ;
                }
				if(IsUriFullPath(file)) {
					request =  MakeRequest(file,"PROPFIND",mesg);
				}else{
					request =  MakeRequest(RequestServer+file,"PROPFIND",mesg);
				}

				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// Any reply of 400 or above arrives as WebException, so reaching the next line
				// means the server accepted the request.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}
				// ストリームを返す。呼び出し側が閉じるので、finally ではレスポンスを閉じない
                Stream stream = responce.GetResponseStream();
                // Clearing the local stops the finally block from logging and closing the
                // response, which would make the returned stream unreadable.
                responce = null;
                return stream;

			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 76),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 77),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 78),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				
				// A 404 only adds a log entry. Every WebException that WebExceptionProcess does
				// not convert becomes PropFindException with message 80.
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					if(status == HttpStatusCode.NotFound){
						log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 79));
					}
				}
				throw new Exceptions.PropFindException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 80) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 81),e);
			}
			#region 最後に閉じておく
			finally {

                if (request != null) log.WriteLog(request);
                if (responce != null) {
				    log.WriteLog(responce);
				    responce.Close();
                }

                if (response != null) response.Close();

			}
			#endregion
		}
        /// <summary>
        /// ファイルのプロパティを取得する。
        /// </summary>
        /// <param name="file"></param>
        /// <param name="propName"></param>
        /// <param name="nameSpace"></param>
        public virtual string GetItemProperty(string file, string propName, string nameSpace) {
			#region 適切な引数かどうかチェック

			// Only the property name is validated here. A null nameSpace reaches the Hashtable in
			// the four-argument GetItemProperty, whose ArgumentNullException becomes
			// WebDAVException.
			if(propName == null || propName == "") {
				throw new ArgumentException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 82),"propName");
			}
			#endregion

			// Single-element arrays let the array-based PROPFIND builder serve one property. Its
			// prefix table then holds one namespace, Z1.
			string[] propNameArry={propName};
			string[] nameSpaceArry={nameSpace};
		
			//Operatin Result

			HttpWebResponse hresponse=null;//for refrash
			Stream response=null;//for close

            try {
                XmlDocument document = new System.Xml.XmlDocument();
                XmlNode multiStatusNode = null;

                // Errors from the request, such as PropFindException or WebDAVException, leave
                // this method unchanged through the catch below.
                hresponse = GetItemProperty(file, propNameArry, nameSpaceArry);
                response = hresponse.GetResponseStream();
                // The whole multistatus document is loaded into memory before the stream is
                // closed. A body that is not well-formed XML throws XmlException.
                document.Load(response);
                response.Close();

                // Keeps the last top-level node named multistatus, ignoring the XML declaration
                // and any other siblings.
                foreach (XmlNode nd in document.ChildNodes) {
                    if (nd.LocalName == "multistatus") {
                        multiStatusNode = nd;
                    }
                }

                // The tree walk runs only when the first child under multistatus has children, so
                // a reply whose first node is empty text yields null.
                if (multiStatusNode != null && multiStatusNode.FirstChild.HasChildNodes) {

                    foreach (XmlNode resNod in multiStatusNode.ChildNodes) {
                        if (resNod.LocalName == "response") {
                            foreach (XmlNode proStatNod in resNod.ChildNodes) {
                                if (proStatNod.LocalName == "propstat") {
                                    foreach (XmlNode prop in proStatNod.ChildNodes) {
                                        if (prop.LocalName == "prop") {
                                            foreach (XmlNode dest in prop.ChildNodes) {
                                                // The match uses only the local name, ignoring the
                                                // namespace and the propstat's status. A property
                                                // reported empty in a 404 propstat therefore returns
                                                // "" instead of null.
                                                if (dest.LocalName == propName) {
                                                    return dest.InnerXml;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // Null means no prop element in any response carried an element with that local
                // name.
                return null;
			}catch(Exception e) {
				throw e;
            } finally {
                if (response != null) response.Close();
                if (hresponse != null) hresponse.Close();
            }

			
		}
        /// <summary>
        /// ProSelfのサーバのクオータ情報を取得する
        /// </summary>
        /// <param name="path">ルートパス</param>
        /// <returns>クオータの文字列</returns>
        public virtual string GetQuotaString(string path) {
            //ProSelfサーバじゃなかったら
            if (!IsProself(path)) {
                // An empty string is returned both when the server does not identify itself
                // through the version header and when the quota header is absent.
                return "";
            }
            //パラメータ
            NameValueCollection param = new NameValueCollection();
            // The empty-valued request header asks the server for quota data, which comes back in
            // a response header of the same name.
            param.Add("X-NG-GET-QUOTA","");
			//Propfind
            string[] propNameArry = { "displayname" };
            // A minimal displayname PROPFIND carries the quota header. The body is loaded as XML
            // but only the response header is read.
            string[] nameSpaceArry = { "DAV:" };

            HttpWebResponse hresponse = null;//for refrash
            Stream response = null;//for close

            // Everything inside the try, including XML errors and typed exceptions from
            // WebExceptionProcess, is turned into an empty string. Only the IsProself probe above
            // can throw to the caller.
            try {
                XmlDocument document = new XmlDocument();
                hresponse = GetItemProperty(path, propNameArry, nameSpaceArry, param);
                response = hresponse.GetResponseStream();
                document.Load(response);
                response.Close();
                // Header lookup is by name, and the raw header text is returned unparsed.
                string quotaFromClient = hresponse.Headers.Get("X-NG-GET-QUOTA");
                if (quotaFromClient != null) {
                    return quotaFromClient;
                } else {
                    return "";
                }
            } catch (WebDAVException e) {
                return "";
            } catch (Exception e) {
                return "";

            } finally {
                if (response != null) response.Close();
                if (hresponse != null) hresponse.Close();
            }
        }
        /// <summary>
        /// ProSelfのサーバでファイル容量制限を行っている場合、問い合わせメソッドにより現在の空容量を問い合わせる。
        /// ProSelfのサーバでは、「/.」もしくは「/.q」のクエリストリングにより取得できる。
        /// /.の場合は[空容量]MBのようなセンテンスで返ってくる。
        /// /.qの場合は添付ファイルのサイズを入力すると[true/false]のセンテンスで返ってくる。
        /// ProSelfを使用していない場合も容量を問い合わせるメソッド。HTTP Digest認証などにより管理される。
        /// </summary>
        /// <param name="file">問い合わせファイル</param>
        /// <returns></returns>
        public virtual long GetFileSize(string file, long reqsize) {
            #region 適切なUri,fileのチェック

            // Only null is rejected. An empty string passes, and for a relative path it is
            // resolved against RequestServer by the PROPFIND builder.
            if (file == null) {
                throw new ArgumentNullException("file", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 83));
            }
            #endregion

            //パラメータ
            NameValueCollection param = new NameValueCollection();
            // The requested size goes out as decimal text, for example "1048576" for 1 MiB. The
            // server answers in the response header of the same name.
            param.Add("X-NG-QUERY-UPLOAD", reqsize.ToString());
            string[] propNameArry = { "getcontentlength" };
            string[] nameSpaceArry = { "DAV:" };
            //Operatin Result

            HttpWebResponse hresponse = null;//for refrash
            Stream response = null;//for close
            try {
                XmlDocument document = new System.Xml.XmlDocument();
                XmlNode multiStatusNode = null;
                // The PROPFIND asks for DAV:getcontentlength. The builder turns the arrays into
                // "<D:prop><Z1:getcontentlength/></D:prop>" with Z1 bound to "DAV:".
                hresponse = GetItemProperty(file, propNameArry, nameSpaceArry,param);
                response = hresponse.GetResponseStream();
                document.Load(response);
                response.Close();
                string sizeFromClient = hresponse.Headers.Get("X-NG-QUERY-UPLOAD");
                // Only the exact lowercase text "false" means there is no room. Any other value,
                // or a missing header, lets the size lookup continue.
                if (sizeFromClient != null && sizeFromClient == "false") {
                    throw new InsufficientStorageException();
                }
                // Uses the same walk as the three-argument GetItemProperty: the last top-level
                // multistatus, then response, propstat, prop, and a child matched by local name
                // only.
                foreach (XmlNode nd in document.ChildNodes) {
                    if (nd.LocalName == "multistatus") {
                        multiStatusNode = nd;
                    }
                }

                if (multiStatusNode != null && multiStatusNode.FirstChild.HasChildNodes) {

                    foreach (XmlNode resNod in multiStatusNode.ChildNodes) {
                        if (resNod.LocalName == "response") {
                            foreach (XmlNode proStatNod in resNod.ChildNodes) {
                                if (proStatNod.LocalName == "propstat") {
                                    foreach (XmlNode prop in proStatNod.ChildNodes) {
                                        if (prop.LocalName == "prop") {
                                            foreach (XmlNode dest in prop.ChildNodes) {
                                                if (dest.LocalName == propNameArry[0]) {
                                                    // The first matching element's text is parsed as a
                                                    // 64-bit integer. For example, "2048" returns 2048.
                                                    // Text that does not parse throws FormatException,
                                                    // which is rethrown to the caller.
                                                    return long.Parse(dest.InnerText);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A value of 0 means no getcontentlength element was found, which is not the same
                // as a resource of size zero.
                return 0;
            } catch (WebDAVException e) {
                // When the request itself failed, the refusal can still be found in the failed
                // response's headers, which the inner WebException keeps.
                if (e.InnerException is WebException) {
                    WebException wex = (WebException)e.InnerException;
                    if (wex.Response != null) {
                        string sizeFromClient = wex.Response.Headers.Get("X-NG-QUERY-UPLOAD");
                        if (sizeFromClient != null && sizeFromClient == "false") {
                            throw new InsufficientStorageException();
                        }
                    }
                }
                // Exceptions that do not signal a storage refusal are rethrown as they are.
                throw e;
            } catch (Exception e) {
                throw e;
            } finally {
                if (response != null) response.Close();
                if (hresponse != null) hresponse.Close();
            }

			}

        /// <summary>
        /// ファイルのプロパティを取得する。
        /// </summary>
        /// <param name="file"></param>
        /// <param name="propName"></param>
        /// <param name="nameSpace"></param>
 		public virtual HttpWebResponse GetItemProperty(string file,string[] propName,string[] nameSpace) {
            // Passing null headers makes the builder choose the MakeRequest overload without a
            // header collection. The request carries no Depth header.
            return GetItemProperty(file, propName, nameSpace, null);
		}
        /// <summary>
        /// Appends the Header
        /// </summary>
        /// <param name="file"></param>
        /// <param name="propName"></param>
        /// <param name="nameSpace"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public virtual HttpWebResponse GetItemProperty(string file, string[] propName, string[] nameSpace, NameValueCollection headers) {
			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			#endregion
			#region 適切な変数かどうかチェック
			// Builds a PROPFIND for the given properties and returns the open response. The caller
			// must close it; every caller in this class does so in finally.
			try {
				
				//XMLの繰り返し名前空間チェック＆名前空間検索テーブル
				Hashtable hash=new Hashtable();
				// Each distinct namespace gets a prefix in order of first appearance. For example,
				// {"DAV:", "urn:x", "DAV:"} gives "DAV:" the prefix Z1 and "urn:x" the prefix Z2.
				// A null entry makes the Hashtable throw ArgumentNullException.
				int hashseq=1;
				foreach(string str in nameSpace) {
					if(!hash.ContainsKey(str)) {
						hash[str]="Z" + hashseq;
						hashseq++;
					}
				}
                #region 整形済みXMLを返す
				//--XML整形部
				StringBuilder mesg=new StringBuilder();//一文字ずつあったらリソース解約が激しいので使う
				//--宣言
				
				mesg.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			
				//--goodfileパラメータ部
			
				mesg.Append("<D:propfind xmlns:D=\"DAV:\"" );
				//DAV以外のプレフィクス名を挿入する
				foreach(string ky in hash.Keys) {
					// Each prefix is declared on the root element next to D. Hashtable key order
					// is not fixed, so the declaration order can vary between runs without
					// changing the meaning of the XML.
					mesg.Append(" xmlns:");
					mesg.Append(hash[ky]);
					mesg.Append("=\"");
					mesg.Append(ky);
					mesg.Append("\"");
				}
				mesg.Append(">");
				
				//--指定部
				mesg.Append("<D:prop>");
				// propName[i] pairs with nameSpace[i], so nameSpace must be at least as long as
				// propName. Names are inserted without escaping and must be valid XML names.
				for(int i=0;i<propName.Length;i++) {
					mesg.Append("<");
					mesg.Append(hash[nameSpace[i]]);
					mesg.Append(":");
					mesg.Append(propName[i]);
					mesg.Append("/>");
				}
				mesg.Append("</D:prop>");
				//--XML終了
			
				mesg.Append("</D:propfind>");
                #endregion
                // Absolute and relative paths and the presence of headers give four combinations.
                // Each one reaches MakeRequestInsertXml, which writes the body.
                if (IsUriFullPath(file)) {
				if(headers != null) {
					request = MakeRequest(file, "PROPFIND" , mesg.ToString(), headers);
				}else {
					request = MakeRequest(file, "PROPFIND" , mesg.ToString());
				}
				} else {
					if(headers != null) {
                        request = MakeRequest(RequestServer + file, "PROPFIND", mesg.ToString(), headers);
					}else {
						request = MakeRequest(RequestServer + file, "PROPFIND" , mesg.ToString());
					}
                }

				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// Nothing closes this response on success. Ownership passes to the caller along
				// with the return value.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

                return responce;

			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 84),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 85),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 86),e);
			//エラー処理、アクセス時例外
			}catch(WebException e) {
				WebExceptionProcess(e);
                if (e.Response != null) {
				HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
				if(status == HttpStatusCode.Forbidden){
                        log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 87));
				    }
				}
				// Unlike the other PROPFIND helpers, this one puts the framework's message text in
				// PropFindException instead of a resource message.
				throw new Exceptions.PropFindException(file, e.Message, e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 88),e);
			}
        }
 		/// <summary>
 		/// コレクションのプロパティをリストアップして返す。
 		/// このメソッドは 
 		/// "作成日時"/"ファイル名"/"ファイルタイプ(File or Dir)"/"パス"/"バージョンコード"/"サイズ","格納日時"の配列になります。
 		/// </summary>
 		/// <param name="file">コレクション(フルパス)</param>
        public virtual Stream GetCollectionPropertyList(string file) {
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			Stream response = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
				// Requests all properties with Depth 0, so only the collection itself is
				// described, not its members.
				string mesg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
				mesg += "<D:propfind xmlns:D='DAV:'>";
				mesg += "<D:allprop/>" ;
				mesg += "</D:propfind>";

                NameValueCollection headers = new NameValueCollection();
                // The header is passed to the four-argument MakeRequest, which adds it before the
                // body stream opens.
                headers.Add("Depth", "0");

                if (IsUriFullPath(file)) {
                    request = MakeRequest(file, "PROPFIND", mesg, headers);
                } else {
				request =  MakeRequest(RequestServer+file,"PROPFIND",mesg,headers);
			}

				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// The response is not closed in finally. The returned stream keeps it alive, and
				// closing that stream releases the connection.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}
				// ストリーム
				response = responce.GetResponseStream();
                // The caller owns this stream and must close it. The finally block only logs the
                // request and response again.
                return response;
				#region エラー処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 89),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 90),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 91),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
                    switch (status) {
                        case HttpStatusCode.Forbidden:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 92));
                            break;
                        case HttpStatusCode.NotFound:
                            log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 93));
                            break;
                    }
				}
				throw new Exceptions.PropFindException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 94) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 95),e);
			}
			#endregion
			#region finally

			finally {
                // Both objects are logged a second time here, and without the lock that the try
                // block used.
                if (request != null) {
				log.WriteLog(request);
                }
                if (responce != null) {
				log.WriteLog(responce);
                }

			}
			#endregion
		}
        /// <summary>
        /// コレクションのプロパティを返す
        /// </summary>
        /// <param name="file"></param>
        public virtual HttpWebResponse GetCollectionProperty(string file) {
 			#region ローカル変数
 			HttpWebRequest request = null;
            HttpWebResponse responce = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
				// Requests all properties with Depth 1, so the reply lists the collection and its
				// direct members. GetFileListSub builds its table from that reply.
				string mesg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
				mesg += "<D:propfind xmlns:D=\"DAV:\">";
				mesg += "<D:allprop/>" ;
				mesg += "</D:propfind>";
                // The ContentLength debug flag empties the body, the same as in the
                // single-argument GetItemProperty.
                if (DebugFlag[(int)DebugFlagType.ContentLength]) {
                    mesg = "";
                }
                NameValueCollection headers = new NameValueCollection();
                headers.Add("Depth", "1");
				if(IsUriFullPath(file)) {
					request =  MakeRequest(file,"PROPFIND",mesg,headers);
				}else{
					request =  MakeRequest(RequestServer+file,"PROPFIND",mesg,headers);
				}
				
				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

                // Returns the response object itself, not its stream. The caller must close it, as
                // GetFileListSub does in its finally block.
                return responce;
                #region エラー処理
				//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 96),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 97),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 98),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				WebExceptionProcess(e);
                if (e.Response != null) {
                    HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
                    if (status == HttpStatusCode.Forbidden) {
                        log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 99));
                        // For 403 the logged message is reused as the exception text. For other
                        // statuses the framework's message is used.
                        throw new Exceptions.PropFindException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 99) ,e);
                    }
				}
				throw new Exceptions.PropFindException(file,e.Message,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 100),e);
			}
			#endregion
		}
        /// <summary>
        /// 
        /// コレクションのプロパティを返す
        /// </summary>
        /// <param name="file"></param>
        /// <param name="propName"></param>
        public virtual Stream GetCollectionProperty(string file, string propName) {
            // Wraps one name in an array, so the property is requested in the DAV: namespace.
            string[] prop = { propName };
            return GetCollectionProperty(file, prop);
        }
        /// <summary>
        /// 
        /// コレクションのプロパティを返す
        /// </summary>
        /// <param name="file"></param>
        /// <param name="propName"></param>
 		public virtual Stream GetCollectionProperty(string file,string[] propName) {
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
				// Every requested name is placed in the DAV: namespace as "<D:name/>", so
				// custom-namespace properties cannot be requested through this overload.
				string mesg = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";
				mesg += "<D:propfind xmlns:D=\"DAV:\">";
				mesg += "<D:prop>";
				// Names are concatenated without escaping, one string per loop pass. Each entry
				// must be a valid XML local name.
				foreach(string s in propName) {
					mesg += "<D:" + s + "/>";
				}
				mesg += "</D:prop>";
				mesg += "</D:propfind>";

                NameValueCollection headers = new NameValueCollection();
                // Depth 0 limits the answer to the collection itself; headers go in before the body.
                headers.Add("Depth", "0");

                if (IsUriFullPath(file)) {
					request =  MakeRequest(file,"PROPFIND",mesg,headers);
				}else{
					request =  MakeRequest(RequestServer+file,"PROPFIND",mesg,headers);
				}
				#endregion
				// PROPFIND リクエストを発行する。
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// The response stays open through the returned stream. Closing that stream is the
				// caller's job, because this method has no finally block.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

                // ストリーム
                return responce.GetResponseStream();

				#region エラー処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 101),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 102),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 103),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					if(status == HttpStatusCode.Forbidden){
						log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 104));
					}
				}
				throw new Exceptions.PropFindException(file,ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 105) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 106),e);
                #endregion
            }
		}
        /// <summary>
        /// Sets an expiry property through PROPPATCH. It does nothing, and reports nothing, unless
        /// the server identified itself through the version header at version 1.21 or later.
        /// </summary>
        public virtual void SetFileExpire(string path, DateTime expire) {
            // This call can trigger the OPTIONS probe, whose errors reach the caller. A false
            // result returns silently.
            if (!IsProself(path)) return;
            // Version compares components numerically. "1.3" parses to major 1, minor 3, which is
            // below 1.21 because 3 is less than 21, so such a server is skipped.
            if (proselfVersion.CompareTo(new Version(1, 21)) < 0) return;
			NameValueCollection headers = new NameValueCollection();
            // An empty header value marks the PROPPATCH as an expiry update. It reaches the
            // request through the header-taking PutProperty overload.
            headers.Add("X-NG-FILEEXPIRE","");
            // The time part is always the literal 00:00:00. The invariant culture keeps "/" and
            // ":" as they are, whatever the thread culture.
            PutProperty(path, "expire", expire.ToString("yyyy/MM/dd 00:00:00", System.Globalization.CultureInfo.InvariantCulture),Constants.NG_NAMESPACE,headers);
        }
 		#region プロパティの変更
 		/// <summary>
 		/// コレクション・リソースにプロパティ値を取り付ける。
 		/// </summary>
 		/// <param name="file">ファイルまたはコレクション(フルパス)</param>
 		/// <param name="propName">プロパティ名</param>
 		/// <param name="propValue">プロパティ値</param>
        /// <param name="nameSpace">ネームスペース</param>
        public virtual void PutProperty(string file,string propName, string propValue, string nameSpace) {
            // Passes null headers, so PutProperty chooses the MakeRequest overload without a
            // header collection.
            PutProperty(file, propName, propValue, nameSpace, null);
        }
        /// <summary>
        /// コレクション・リソースにプロパティ値を取り付ける。
        /// </summary>
        /// <param name="file">ファイルまたはコレクション(フルパス)</param>
        /// <param name="propName">プロパティ名</param>
        /// <param name="propValue">プロパティ値</param>
        /// <param name="nameSpace">ネームスペース</param>
        /// <param name="headers">HTTPプロパティ</param>
        public virtual void PutProperty(string file, string propName,string propValue,string nameSpace,NameValueCollection headers) {
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			Stream response = null;
			#endregion
			#region 適切な変数かどうかチェック
			try {
				// Both checks throw inside the try, so a missing file or property name becomes
				// WebDAVException with message 109, not a raw argument exception.
				if(file == null || file == "") {
					throw new ArgumentNullException("file",ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 107));
				}
				if(propName == null || propName == "") {
					throw new ArgumentNullException("propName",ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 108));
				}


				StringBuilder mesg = new StringBuilder();
			
				// Binds the property namespace to the prefix Z. A null nameSpace produces an empty
				// namespace declaration in the body.
				mesg.Append("<?xml version=\"1.0\" ?>");
				mesg.Append("<D:propertyupdate xmlns:D=\"DAV:\" xmlns:Z=\"" + nameSpace + "\">");
				mesg.Append("<D:set>");
				mesg.Append("<D:prop>");
				// Only the value is escaped, with SecurityElement.Escape; for example, "a<b"
				// becomes "a&lt;b". The property name is inserted unescaped.
				mesg.Append("<Z:" + propName + ">"+System.Security.SecurityElement.Escape(propValue)+"</Z:" + propName + ">");
				mesg.Append("</D:prop>");
				mesg.Append("</D:set>");
				mesg.Append("</D:propertyupdate>");

                if (IsUriFullPath(file)) {
                    if(headers != null) {
                        request = MakeRequest(file, "PROPPATCH", mesg.ToString(),headers);
					} else {
                        request = MakeRequest(file, "PROPPATCH", mesg.ToString());
					}
                } else {
					if(headers != null) {
						request = MakeRequest(RequestServer + file,"PROPPATCH" , mesg.ToString(),headers);
					}else {
						request = MakeRequest(RequestServer + file,"PROPPATCH" , mesg.ToString());
					}				
				}
				#endregion
				// Proppatch リクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// Success is not checked beyond the absence of WebException. A 207 reply reporting
				// a per-property failure still returns normally.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

			
				#region エラー処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 109),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 110),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 111),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					if(status == HttpStatusCode.Forbidden){
						log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 112));
					}
				}
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 113) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 114),e);
            #endregion
			}finally {

                // A successful PROPPATCH is logged twice: under the lock in the try, and again
                // here without it.
                if (request != null) {
				    log.WriteLog(request);
                }
                if (responce != null) {
				    log.WriteLog(responce);
                    responce.Close();
                }

				if(response != null) response.Close();


			}

		}
 		/// <summary>
 		/// コレクション・リソースのプロパティ値を削除する。
 		/// </summary>
 		/// <param name="file">ファイルまたはコレクション(フルパス)</param>
 		/// <param name="propName">プロパティ名</param>
        /// <param name="nameSpace">ネームスペース</param>
        public virtual void RemoveProperty(string file, string propName, string nameSpace) {
            // Unlike PutProperty, these checks sit outside the try, so the caller gets the
            // ArgumentNullException directly instead of a WebDAVException.
            if (file == null || file == "") {
                throw new ArgumentNullException("file", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 115));
            }
            if (propName == null || propName == "") {
                throw new ArgumentNullException("propName", ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 116));
            }
 			#region ローカル変数
 			HttpWebRequest request = null;
			HttpWebResponse responce = null;
			Stream response = null;
			#endregion
			#region 適切な変数かどうかチェック
			// Builds a remove instruction for one property in the Z namespace, inserting propName
			// without escaping. No extra headers can be passed.
			try {
                StringBuilder mesg = new StringBuilder();
			
					mesg.Append("<?xml version=\"1.0\" ?>");
					mesg.Append("<D:propertyupdate xmlns:D=\"DAV:\" xmlns:Z=\"" + nameSpace + "\">");
					mesg.Append("<D:remove>");
					mesg.Append("<D:prop>");
					mesg.Append("<Z:" + propName + "/>");
					mesg.Append("</D:prop>");
					mesg.Append("</D:remove>");
					mesg.Append("</D:propertyupdate>");

					if (IsUriFullPath(file)) {
						request = MakeRequest(file,"PROPPATCH",mesg.ToString());
					} else {
						// Reads the field directly. It holds the same slash-terminated value the
						// RequestServer property returns.
						request = MakeRequest(requestServer + file,"PROPPATCH",mesg.ToString());
					}
				#endregion
				// Proppatch リクエストを発行する
				lock(typeof(LogManager)) {
					log.WriteLog(request);
				}
				// As with PutProperty, any reply without WebException counts as success, and a 207
				// body is not inspected.
				responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
				lock(typeof(LogManager)) {
					log.WriteLog(responce);
				}

			
				#region エラー処理
			//エラー処理、発行時例外
			}catch(ArgumentNullException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 117),e);
			}catch(ArgumentException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 118),e);
			}catch(ProtocolViolationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 119),e);
			//エラー処理、アクセス時例外
			
			}catch(WebException e) {
				WebExceptionProcess(e);
				if(e.Response != null) {
					HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
					if(status == HttpStatusCode.Forbidden){
						log.WriteLog(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 120));
					}
				}
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 121) ,e);
			}catch(InvalidOperationException e) {
				
				log.WriteLog(e);
				throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 122),e);
			#endregion
			}finally {
                if (request != null) {
				log.WriteLog(request);
                }
                if (responce != null) {
				log.WriteLog(responce);
				    responce.Close();
                }
				if(response != null)response.Close();

			}

 		}
 		#endregion
        #endregion
        #endregion
        #endregion
        #region ProSelf専用メソッド
        /// <summary>
        /// ProSelf専用
        /// 
        /// MD5を取得する
        /// </summary>
        /// <param name="path"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public virtual byte[] GetMD5(string path, long from, long to) {
            // Asks the server for the MD5 of a byte range through a HEAD request. It returns null
            // when the server did not identify itself through the version header, when the status
            // is unexpected, or when any WebException occurs.
            try {
                // The path goes directly to MakeRequest, so it must be an absolute URL. Probe
                // failures other than WebException, such as OptionsException, still propagate.
                if (!IsProself(path)) return null;
                NameValueCollection headers = new NameValueCollection();
                // The range is inclusive on both ends in the header. For example, from 0 and to
                // 1023 give "bytes=0-1023".
                headers.Add("X-NG-Partial-MD5", "bytes=" + from + "-" + to);
                // HEAD carries no body, so the header-taking overload is used without
                // MakeRequestInsertXml.
                HttpWebRequest request = MakeRequest(path, "HEAD", headers);
                lock (typeof(LogManager)) {
                    log.WriteLog(request);
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                lock (typeof(LogManager)) {
                    log.WriteLog(response);
                }
                // Both 206 and 200 are accepted, and the digest is read from the response header
                // of the same name.
                if (response.StatusCode == HttpStatusCode.PartialContent || response.StatusCode == HttpStatusCode.OK) {
                    string digest = response.GetResponseHeader("X-NG-Partial-MD5");
                    response.Close();
                    // The hex digest becomes raw bytes. A 32-character digest gives 16 bytes, and
                    // an odd-length value gives null.
                    return HexStringtoByte(digest);
                } else {
                    response.Close();
                    return null;
                }
            } catch (WebException e) {
                lock (typeof(LogManager)) {
                    log.WriteLog(e);
                }
                // Network and protocol errors are logged and turned into null.
                // CreateConnectionFailException from building the request is not caught and
                // reaches the caller.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// コレクションかどうか返す
        /// </summary>
        /// <param name="path">コレクションパス</param>
        /// <returns>bool</returns>
        public virtual Boolean IsCollection(string path) {
            // Reads resourcetype with the property-name lookup, which returns the element's inner
            // XML or null. Its exceptions reach the caller.
            string type     = GetItemProperty(path ,"resourcetype","DAV:");
            //コレクションはResourceTypeにcollectionを持っている。
            if(type != null && type.IndexOf("collection") != -1) {
                // A substring test on the inner XML. For example, "<D:collection xmlns:D=\"DAV:\"
                // />" contains "collection", while an empty resourcetype does not.
                return true;
            }
            return false;
        }
        /// <summary>
        /// 
        /// ファイルが存在するか確認
        /// 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual bool FileExsists(string path) {
            // Checks whether a resource exists with a Depth 0 PROPFIND for resourcetype. Any
            // exception raised in the try ends in false, so callers cannot tell a missing resource
            // from a failed request.
            HttpWebRequest request = null;
            HttpWebResponse responce = null;
            Stream response = null;
            StringBuilder mesg;
            NameValueCollection headers;
            XmlDocument document;
            try {
                
                // Uses a default DAV: namespace rather than a D prefix. The tree walk below
                // matches local names only, so the prefix choice does not matter.
                mesg = new StringBuilder();
                    
				//--宣言
				
				mesg.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");

                //--goodfileパラメータ部
			
                mesg.Append("<propfind xmlns=\"DAV:\">");

                mesg.Append("<prop>");
                mesg.Append("<resourcetype/>");
                mesg.Append("</prop>");
                mesg.Append("</propfind>");

                headers = new NameValueCollection();
                // Depth 0 limits the reply to the resource itself, so a collection's members do
                // not add propstat entries.
                headers.Add("Depth", "0");

                if (IsUriFullPath(path)) {
                    request = MakeRequest(path, "PROPFIND",mesg.ToString(),headers);
                } else {
                    request = MakeRequest(RequestServer + path, "PROPFIND",mesg.ToString(),headers);
                }
                // PROPFIND リクエストを発行する
                lock (typeof(LogManager)) {
                    log.WriteLog(request);
                }
                // Status codes of 400 and above raise WebException here. A 404 is the expected
                // answer for a missing resource.
                responce = (HttpWebResponse)request.GetResponse();
                lastCookie = responce.Cookies;
                lock (typeof(LogManager)) {
                    log.WriteLog(responce);
                }
                response = responce.GetResponseStream();
                document = new XmlDocument();
                document.Load(response);
                response.Close();
                response = null;
                // Looks for any propstat with a status child whose text contains "200", for
                // example "HTTP/1.1 200 OK". A reply with only 404 propstats returns false.
                foreach (XmlNode multistatus in document.ChildNodes) {
                    if (multistatus.LocalName == "multistatus") {
                        #region multistatus
                        foreach (XmlNode resnode in multistatus.ChildNodes) {
                            if (resnode.LocalName == "response" && resnode.HasChildNodes) {
                                #region response
                                foreach (XmlNode respnse in resnode) {
                                    if (respnse.LocalName == "propstat" && respnse.HasChildNodes) {
                                        #region propstat
                                        foreach (XmlNode status in respnse.ChildNodes) {
                                            // A substring test, so any status text containing
                                            // "200" anywhere qualifies.
                                            if (status.LocalName == "status" && status.InnerText.IndexOf("200") >= 0) {
                                                //存在する
                                                return true;
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                #endregion
                            }
                        }
                        #endregion
                    //multistatus
                    }
                }
                // A parsed reply with no matching status also returns false, the same result as a
                // missing resource.
                return false;
            } catch (WebException e) {
                // A 404 returns false without logging. Other responses and connection failures are
                // logged first.
                if (e.Response != null) {
                    if (((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.NotFound) {
                        return false;
                    }
                }
                lock (typeof(LogManager)) {
                    log.WriteLog(e);
                }
                // WebExceptionProcess is not called on this path, so 401 or timeout errors here
                // are not converted to typed exceptions.
                return false;
            } catch (Exception e) {
                lock (typeof(LogManager)) {
                    log.WriteLog(e);
                }
                // Also catches errors raised while the request was built. That includes typed
                // exceptions that MakeRequestInsertXml can raise through WebExceptionProcess, and
                // XML parse errors.
                return false;
            } finally {
                if (responce != null) {
                    responce.Close();
                }
                if (response != null) {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// Passes 0 as the third argument. The Sub method receives it but never reads it.
        /// </summary>
        public virtual Hashtable GetFileList(string folder, string root) {
            return GetFileList(folder, root, 0);
        }
        /// <summary>
        /// A plain pass-through to GetFileListSub. Unlike GetFileList(folder, root), it lets the
        /// caller supply the third argument.
        /// </summary>
        public virtual Hashtable GetFileList(string folder, string root, int reflexive) {
            return GetFileListSub(folder, root, reflexive);
        }
        /// <summary>
        /// Lists the direct members of a folder as a Hashtable. Each key is a member's href exactly
        /// as the server sent it, still URL-encoded. Each value is an XmlNode array of all children
        /// of that member's propstat elements.
        /// </summary>
        private Hashtable GetFileListSub(string folder, string root,int reflexive) {

            string path = "";
            // Hashtable.Add throws ArgumentException for a duplicate href. That includes two
            // responses without an href, both keyed "", and it surfaces as WebDAVException with
            // message 124.
            Hashtable dest = new Hashtable();
            // Reused across responses and cleared for each one, so every array holds the prop and
            // status nodes of that response only. This includes nodes from non-200 propstats.
            ArrayList stack = new ArrayList();
            Stream response = null;
            HttpWebResponse getresponse = null;

            try {
                XmlDocument document = new XmlDocument();
                // The Depth 1 PROPFIND returns the folder plus its members. The folder's own entry
                // is filtered out below by comparing hrefs.
                getresponse = GetCollectionProperty(folder);
                response = getresponse.GetResponseStream();
                document.Load(response);
                response.Close();
                //入ってるノード（LS＋File）をDictionaryに加える
                foreach (XmlNode multistatus in document.ChildNodes) {
                    if (multistatus.LocalName == "multistatus") {
                        #region multistatus
                        foreach (XmlNode resnode in multistatus.ChildNodes) {
                            if (resnode.LocalName == "response" && resnode.HasChildNodes) {
                                // The path resets to "" for each response. An entry with no href
                                // is therefore added under the empty key rather than skipped.
                                path = "";
                                stack.Clear();
                                foreach (XmlNode respnse in resnode) {
                                    if (respnse.LocalName == "href") {
                                        // Both the href and the folder are decoded before
                                        // comparison, so "%20" and a space compare equal. The
                                        // stored key keeps the encoded form.
                                        string file = System.Web.HttpUtility.UrlDecode(respnse.InnerText);
                                        string dir = System.Web.HttpUtility.UrlDecode(folder);

                                        if (RemoveLastSlash(dir) + "/" == RemoveLastSlash(root) + file) {
                                            path = null;
                                        } else if (RemoveLastSlash(dir) == RemoveLastSlash(root) + file) {
                                            path = null;
                                        } else {
                                            // The raw, still-encoded href becomes the key, and
                                            // callers look members up with that same encoding.
                                            path = respnse.InnerText;
                                        }
                                    }
                                    // Every child of every propstat is collected, whatever that
                                    // propstat's status is. Callers separate prop nodes from
                                    // status nodes by local name.
                                    if (respnse.LocalName == "propstat" && respnse.HasChildNodes) {
                                        foreach (XmlNode status in respnse.ChildNodes) {
                                            stack.Add(status);
                                        }
                                    }
                                }
                                // A null path marks the folder's own entry, so it is left out of
                                // the result.
                                if (path != null) {
                                    // The nodes still belong to the loaded XmlDocument, which
                                    // stays alive through these references after the method
                                    // returns.
                                    dest.Add(path, (XmlNode[])stack.ToArray(typeof(XmlNode)));
                                }
                            }
                        }
                        #endregion
                    //multistatus
                    }

                }
                // A folder with no members returns an empty table, not null.
                return dest;
            } catch (ArgumentNullException e) {
                log.WriteLog(e);
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 123), e);
            } catch (ArgumentException e) {
                log.WriteLog(e);
                // ArgumentException also covers RemoveLastSlash rejecting an empty root or href,
                // and duplicate keys in the table.
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 124), e);
            } catch (ProtocolViolationException e) {
                log.WriteLog(e);
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 125), e);
            //エラー処理、アクセス時例外
            } catch (WebException e) {

                WebExceptionProcess(e);
				if(e.Response != null) {
                    HttpStatusCode status = ((HttpWebResponse)e.Response).StatusCode;
                    if (status == HttpStatusCode.Forbidden) {
                        log.WriteLog("");
                    }
				}
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 126), e);
            } catch (InvalidOperationException e) {

                log.WriteLog(e);
                throw new Exceptions.WebDAVException(ElriBex.Common.Resource.ResourceMessage.GetMessage(typeof(WebDAVConnection), 127), e);
            //閉じておく
            } finally {
                if (response != null) response.Close();
                if (getresponse != null) getresponse.Close();
			}
		}

        #region 特殊な変換メソッド
        /// <summary>
        /// 特殊なメソッドではありますがDATE型にパースできなかった場合はNULLを返すメソッドです
        /// </summary>
        /// <param name="lastModified">変換するファイル</param>
        /// <returns>DATE</returns>
        public static string ConvertLastModified(string lastModified) {
            // Parsing uses the current culture. Text that cannot be parsed returns null, while
            // null input throws ArgumentNullException, which is not caught here.
            try {
				System.DateTime dt = System.DateTime.Parse(lastModified);
                // No culture is given, so "/" and ":" in the format are replaced by the current
                // culture's date and time separators. SetFileExpire avoids this by passing the
                // invariant culture.
                return dt.ToString("yyyy/MM/dd HH:mm");
            } catch (FormatException) {
				// Null tells the caller the text was not a recognizable date, as opposed to an
				// empty string.
				return null;
				
				
            }
        }

		
		/// <summary>
		/// Hex文字列をバイト列にに変換する。
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static byte[] HexStringtoByte(string s) {
			// An odd length cannot form whole bytes and returns null. An empty string passes and
			// returns an empty array.
			if(s.Length % 2 != 0) {
				return null;
			}

			// Two characters make one byte. For example, a 32-character MD5 string fills a 16-byte
			// array.
			byte[] buf = new byte[s.Length/2];
			int wk = 0;
			// wk accumulates a pair: the character at the even index is added, then shifted left 4
			// bits as the high nibble, and the odd-index character adds the low nibble before the
			// byte is stored.
			for(int i = 0; i < s.Length; ++i) {
				char c = s[i];
				// Upper and lower case hex are both accepted. Any other character adds nothing, so
				// it counts as 0; for example, "g1" gives 0x01.
				if('0' <= c && c <= '9')
					wk += c - '0';
				else if('a' <= c && c <= 'f')	wk += c - 'a' + 10;
				else if('A' <= c && c <= 'F')	wk += c - 'A' + 10;
				// Worked example for "1aFf": '1' gives 1, shifted to 16; 'a' adds 10 for 26,
				// stored as 0x1A; 'F' gives 15, shifted to 240; 'f' adds 15 for 255, stored as
				// 0xFF.
				if(i % 2 == 0)	wk <<= 4;
				else {
					// The cast keeps the low 8 bits, which already hold the whole value because
					// each nibble is at most 15.
					buf[i/2] = (byte)(wk);
					wk = 0;
				}
			}
			// The array has exactly half the string's length, in the same order as the hex pairs.
			return buf;
		}
        #endregion

        #region URI書き換えメソッド
        /// <summary>
        /// URIをエスケープするメソッドです
        /// </summary>
        /// <param name="url">エスケープするURI</param>
        /// <returns>エスケープしたURI</returns>
        public static string URLEncode(string url) {
            // Every request address passes through here in MakeRequest. UrlPathEncode escapes
            // spaces and non-ASCII characters in the path, for example "a b" becomes "a%20b".
            string temp = HttpUtility.UrlPathEncode(url);
            // The extra replacements run over the whole string. For example, "x#1+2;3" becomes
            // "x%231%2B2%3B3", so these characters in file names reach the server as data rather
            // than URL syntax.
            temp = temp.Replace("#", "%23");
            temp = temp.Replace("+", "%2B");
            temp = temp.Replace(";", "%3B");
            return temp;
        }
        #endregion

        /// <summary>
        /// Static and public, so every instance and thread shares one array, and all entries start
        /// false. Each slot is read with an index cast from DebugFlagType. MakeRequest reads five
        /// of them, and the two PROPFIND builders read ContentLength.
        /// </summary>
        public static bool[] DebugFlag = new bool[8];
        /// <summary>
        /// The members are array indices in declaration order, from 0 for Version to 7 for Expect.
        /// Reordering them would change which slot each check reads.
        /// </summary>
        public enum DebugFlagType {
            Version,
            ContentLanguage,
            Translate,
            Pragma,
            Cookie,
            UserAgent,
            ContentLength,
            Expect
        }
        /// <summary>
        /// The values are HTTP status numbers. WebExceptionProcess casts InsufficientStorage, 507,
        /// to HttpStatusCode to match it in a switch.
        /// </summary>
        public enum WebDAVStatusCode {
            Processing = 102,
            MultiStatus = 207,
            UnprocessibleEntiry = 422,
            Locked = 423,
            FailedDependency = 424,
            InsufficientStorage = 507,
        }
    }
	#endregion
}
