/*
 * Defines the exceptions raised by the WebDAV connection code and the dialogs used to report them.
 * Most derive from WebDAVException, so one catch can handle them. The per-verb subclasses of
 * WebDAVMethodException only supply a fixed verb string, while the base class records the request
 * URI and, when available, the HTTP status. Fixed-text exceptions take their message from
 * ResourceMessage, keyed by their own type and an index. TrustFailureException and
 * ResponsePropertyException derive directly from Exception, so a handler for WebDAVException does
 * not catch them.
 */
using System;
using System.Windows.Forms;
using System.Net;
using ElriBex.Common.Resource;

namespace ElriBex.Proself.Connection.Exceptions
{
    /// <summary>
    /// Common base type: the three constructors only forward to Exception, so it adds no state of
    /// its own.
    /// </summary>
    public class WebDAVException : Exception
    {
        public WebDAVException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        public WebDAVException(string message)
            : base(message)
        {
        }
        public WebDAVException()
            : base()
        {
        }
    }

    /// <summary>
    /// Carries no details of the failure; its message is resource entry 1 looked up under this
    /// type.
    /// </summary>
    public class ConnectFailureException : WebDAVException
    {
        public ConnectFailureException()
            : base(ResourceMessage.GetMessage(typeof(ConnectFailureException), 1))
        {
        }
    }

    /// <summary>
    /// Keeps the URI, verb, XML body and headers of the request that could not be set up, so a
    /// handler can report exactly what was attempted.
    /// </summary>
    public class CreateConnectionFailException : WebDAVException
    {
        private readonly string requestUri;
        private readonly string method;
        private readonly string xmlBody;
        private readonly System.Collections.Specialized.NameValueCollection headers;
        
        public string RequestUri { get { return requestUri; } }
        public string Method { get { return method; } }
        public string XmlBody { get { return xmlBody; } }
        public System.Collections.Specialized.NameValueCollection Headers { get { return headers; } }
        
        public CreateConnectionFailException(string message, string requestUri, string method, string xmlBody, System.Collections.Specialized.NameValueCollection headers)
            : base(message)
        {
            this.requestUri = requestUri;
            this.method = method;
            this.xmlBody = xmlBody;
            // The collection is kept as the same reference that was passed in, so later changes
            // made by the caller show through Headers.
            this.headers = headers;
        }

        public CreateConnectionFailException(string message, Exception innerEx, string requestUri, string method, string xmlBody, System.Collections.Specialized.NameValueCollection headers)
            : base(message, innerEx)
        {
            this.requestUri = requestUri;
            this.method = method;
            this.xmlBody = xmlBody;
            this.headers = headers;
        }

        /// <summary>
        /// Takes no message argument, so Message falls back to the default text supplied by
        /// Exception.
        /// </summary>
        public CreateConnectionFailException(string requestUri, string method, string xmlBody, System.Collections.Specialized.NameValueCollection headers)
        {
            this.requestUri = requestUri;
            this.method = method;
            this.xmlBody = xmlBody;
            this.headers = headers;
        }
    }

    /// <summary>
    /// Base for failures of a single WebDAV verb: each subclass returns a constant from Method, and
    /// StatusCode lets handlers branch on the server's HTTP reply.
    /// </summary>
    public abstract class WebDAVMethodException : WebDAVException
    {
        private readonly string requestUri;

        public abstract string Method { get; }

        public string RequestUri { get { return requestUri; } }

        public HttpStatusCode StatusCode { get { return status; } }

        /// <summary>
        /// Stays OK unless the three-argument constructor finds an HTTP protocol error, so a value
        /// of OK means no status was taken from a response, not that the request succeeded.
        /// </summary>
        private HttpStatusCode status = HttpStatusCode.OK;

        public WebDAVMethodException(string requestUri, string message, Exception innerException)
            : base(message, innerException)
        {
            // Only a WebException with status ProtocolError carries a server response to read. For
            // timeouts, name resolution or other transport errors the status stays OK. For
            // example, a 404 reply gives StatusCode NotFound.
            if (innerException is WebException)
            {
                WebException we = (WebException)innerException;
                if (we.Status == WebExceptionStatus.ProtocolError)
                {
                    this.status = ((HttpWebResponse)we.Response).StatusCode;
                }
            }
            this.requestUri = requestUri;
        }
        public WebDAVMethodException(string requestUri, string message)
            : base(message)
        {
            this.requestUri = requestUri;
        }
        public WebDAVMethodException(string requestUri)
            : base()
        {
            this.requestUri = requestUri;
        }
        /// <summary>
        /// Shows a modal error box whose text is resource entry 1, formatted with RequestUri,
        /// Method and Message as arguments 0, 1 and 2, with entry 2 as the caption. Subclasses may
        /// override it to change the dialog.
        /// </summary>
        public virtual void showErrorMessage()
        {
            MessageBox.Show(
                String.Format(ResourceMessage.GetMessage(typeof(WebDAVMethodException), 1), RequestUri, Method, Message),
                ResourceMessage.GetMessage(typeof(WebDAVMethodException), 2),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }
    }

    /// <summary>
    /// Adds only the verb name; every constructor passes straight to the base, as in the MKCOL,
    /// OPTIONS and PROPFIND classes below.
    /// </summary>
    public class DeleteMethodException : WebDAVMethodException
    {
        public override string Method
        {
            get
            {
                return "DELETE";
            }
        }
        public DeleteMethodException(string requestUri, string message, Exception innerException)
            : base(requestUri, message, innerException)
        {
        }
        public DeleteMethodException(string requestUri, string message)
            : base(requestUri, message)
        {
        }
        public DeleteMethodException(string requestUri)
            : base(requestUri)
        {
        }
    }

    /// <summary>
    /// Fixed-message exception like ConnectFailureException, with its text looked up under its own
    /// type.
    /// </summary>
    public class InsufficientStorageException : WebDAVException
    {
        public InsufficientStorageException()
            : base(ResourceMessage.GetMessage(typeof(InsufficientStorageException), 1))
        {
        }
    }

    public class MkColException : WebDAVMethodException
    {
        public override string Method
        {
            get
            {
                return "MKCOL";
            }
        }
        public MkColException(string requestUri, string message, Exception innerException)
            : base(requestUri, message, innerException)
        {
        }
        public MkColException(string requestUri, string message)
            : base(requestUri, message)
        {
        }
        public MkColException(string requestUri)
            : base(requestUri)
        {
        }
    }

    public class OptionsException : WebDAVMethodException
    {
        public override string Method
        {
            get
            {
                return "OPTIONS";
            }
        }
        public OptionsException(string requestUri, string message, Exception innerException)
            : base(requestUri, message, innerException)
        {
        }
        public OptionsException(string requestUri, string message)
            : base(requestUri, message)
        {
        }
        public OptionsException(string requestUri)
            : base(requestUri)
        {
        }
    }

    public class PropFindException : WebDAVMethodException
    {
        public override string Method
        {
            get
            {
                return "PROPFIND";
            }
        }
        public PropFindException(string requestUri, string message, Exception innerException)
            : base(requestUri, message, innerException)
        {
        }
        public PropFindException(string requestUri, string message)
            : base(requestUri, message)
        {
        }
        public PropFindException(string requestUri)
            : base(requestUri)
        {
        }
    }

    /// <summary>
    /// Another fixed-message exception; its text is resource entry 1 for this type.
    /// </summary>
    public class ProxyAuthenticationRequiredException : WebDAVException
    {
        public ProxyAuthenticationRequiredException()
            : base(ResourceMessage.GetMessage(typeof(ProxyAuthenticationRequiredException), 1))
        {
        }
    }

    /// <summary>
    /// Derives from Exception rather than WebDAVException and keeps the request XML, so a handler
    /// can show or log what was sent.
    /// </summary>
    public class ResponsePropertyException : Exception
    {
        public string RequestXml { get { return requestXml; } }

        /// <summary>
        /// Both constructors replace this empty default with their argument, so RequestXml is null
        /// if null is passed.
        /// </summary>
        private string requestXml = "";

        public ResponsePropertyException(string message, string requestXml_)
            : base(message)
        {
            this.requestXml = requestXml_;
        }
        public ResponsePropertyException(string requestXml_)
            : base()
        {
            this.requestXml = requestXml_;
        }
    }

    /// <summary>
    /// Besides carrying a message, offers two error dialogs and ConformConnectOnSSLWithError, which
    /// asks the user about the problem recorded on a CustomCertificatePolicy.
    /// </summary>
    public class TrustFailureException : Exception
    {
        public TrustFailureException():base()
        {
        }
        public TrustFailureException(string message)
            : base(message)
        {
        }
        public TrustFailureException(string message, Exception innerException)
            :base(message, innerException)
        {
        }
        /// <summary>
        /// This overload names the request URI: resource entry 1 is formatted with requestUri and
        /// Message, with entry 2 as the caption. The overload below uses entries 3 and 4 and leaves
        /// the URI out.
        /// </summary>
        public void ShowErrorMessage(string requestUri)
        {
            MessageBox.Show(
                String.Format(ResourceMessage.GetMessage(typeof(TrustFailureException), 1), requestUri, Message),
                ResourceMessage.GetMessage(typeof(TrustFailureException), 2),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }
        public void ShowErrorMessage()
        {
            MessageBox.Show(
                String.Format(ResourceMessage.GetMessage(typeof(TrustFailureException), 3), Message),
                ResourceMessage.GetMessage(typeof(TrustFailureException), 4),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error
            );
        }
        /// <summary>
        /// Reads Policy.LastCertificateProblem. For an untrusted root, an expired certificate or
        /// wrong usage, it asks a Yes/No question: Yes sets the matching flag on the policy and
        /// returns true, and No returns false without touching the policy. Any other value shows
        /// the URI error dialog and returns false. A true result therefore always means the user
        /// accepted one named problem and the policy was changed.
        /// </summary>
        public bool ConformConnectOnSSLWithError(string requestUri, CustomCertificatePolicy Policy)
        {
            //ルート証明書
            if (Policy.LastCertificateProblem == (int)CertificateProblem.UNTRUSTEDROOT)
            {
                //ユーザキャンセル
                if (DialogResult.No ==
                    MessageBox.Show(ResourceMessage.GetMessage(typeof(TrustFailureException), 5),
                        ResourceMessage.GetMessage(typeof(TrustFailureException), 6),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                    )
                )
                {
                    return false;
                }
                // Set only after the user answers Yes. Each branch sets only its own flag and
                // never clears the others, so problems accepted on earlier calls stay accepted.
                Policy.UntrustRoot = true;
            }
            //期限切れ
            else if (Policy.LastCertificateProblem == (int)CertificateProblem.EXPIRED)
            {
                //ユーザキャンセル
                if (DialogResult.No ==
                    MessageBox.Show(ResourceMessage.GetMessage(typeof(TrustFailureException), 7),
                        ResourceMessage.GetMessage(typeof(TrustFailureException), 8),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                    )
                )
                {
                    return false;
                }
                Policy.Expired = true;

            }
            //不正証明書
            else if (Policy.LastCertificateProblem == (int)CertificateProblem.WRONG_USAGE)
            {
                //ユーザキャンセル
                if (DialogResult.No ==
                    MessageBox.Show(ResourceMessage.GetMessage(typeof(TrustFailureException), 9),
                        ResourceMessage.GetMessage(typeof(TrustFailureException), 10),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                    )
                )
                {
                    return false;
                }
                Policy.WrongUsage = true;
            }else
            {
                //致命的なエラーの場合は引き下がる
                ShowErrorMessage(requestUri);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Fixed-message exception like the other parameterless ones, with its text taken from resource
    /// entry 1 under its own type.
    /// </summary>
    public class UnauthorizedException : WebDAVException
    {
        public UnauthorizedException()
            : base(ResourceMessage.GetMessage(typeof(UnauthorizedException), 1))
        {
        }
    }
}
