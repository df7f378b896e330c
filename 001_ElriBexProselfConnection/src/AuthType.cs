/*
 * Lists three authentication schemes as int values: basic 0, NTLM 1, Kerberos 2.
 */
using System.Web;

namespace ElriBex.Proself.Connection {
   public enum AuthType : int {	
		basic,     NTLM, Kerberos, 
	}
}
