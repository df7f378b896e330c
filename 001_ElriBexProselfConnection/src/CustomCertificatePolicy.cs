/*
 * Decides whether an HTTPS server certificate with a problem is accepted by mapping the problem
 * code to one of three user-set flags. On Mono, CheckValidationResult first re-derives the code by
 * building the certificate chain. A valid certificate is always accepted, and any code outside the
 * four handled cases is refused. The last code seen is kept for callers to read, and the client
 * certificate is held here for request code to attach.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace ElriBex.Proself.Connection {
	/// <summary>
	/// 証明書ポリシー。
	/// 証明書に問題がある場合、利用者が許可した問題（期限切れ・信頼されないルート・用途違い）だけを受け入れる。
	/// </summary>
	public class CustomCertificatePolicy : ICertificatePolicy {
		private X509Certificate clientCertificate = null;
		private int lastCertificateProblem = 0;
		private bool expired = false;
		private bool untrustRoot = false;
		private bool wrongUsage = false;

		/// <summary>
		/// クライアント証明書（設定されていれば全リクエストに添付する）
		/// </summary>
		public X509Certificate ClientCertificate {
			get { return clientCertificate; }
			set { clientCertificate = value; }
		}

		/// <summary>
		/// 最後に検出した証明書の問題コード
		/// </summary>
		public int LastCertificateProblem {
			get { return lastCertificateProblem; }
		}

		/// <summary>
		/// 期限切れの証明書を受け入れる
		/// </summary>
		public bool Expired {
			get { return expired; }
			set { expired = value; }
		}

		/// <summary>
		/// 信頼されないルート証明書を受け入れる
		/// </summary>
		public bool UntrustRoot {
			get { return untrustRoot; }
			set { untrustRoot = value; }
		}

		/// <summary>
		/// 用途の正しくない証明書を受け入れる
		/// </summary>
		public bool WrongUsage {
			get { return wrongUsage; }
			set { wrongUsage = value; }
		}

		public CustomCertificatePolicy() {
		}

		public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem) {
			// Mono は全ての失敗を同じコードで渡すので、証明書のチェーンから問題を割り出す
			if (certificateProblem == (int)CertificateProblem.REVOKED && certificate != null && Type.GetType("Mono.Runtime") != null) {
				certificateProblem = GetChainProblem(certificate, certificateProblem);
			}
			// Stored after the Mono remap, so LastCertificateProblem reports the code the switch
			// actually decided on, which can differ from the value passed in.
			lastCertificateProblem = certificateProblem;
			switch ((CertificateProblem)certificateProblem) {
				case CertificateProblem.VALID:
					return true;
				case CertificateProblem.EXPIRED:
					return expired;
				case CertificateProblem.UNTRUSTEDROOT:
					return untrustRoot;
				case CertificateProblem.WRONG_USAGE:
					return wrongUsage;
			}
			return false;
		}

		/// <summary>
		/// Revocation checking is turned off, so only the chain's own status is read. Within each
		/// status entry, expiry is tested before untrusted root and untrusted root before wrong
		/// usage. A certificate that is both expired and from an untrusted root therefore becomes
		/// EXPIRED and is accepted only if Expired is set. If no entry matches, the original code
		/// is returned unchanged.
		/// </summary>
		private static int GetChainProblem(X509Certificate certificate, int certificateProblem) {
			X509Chain chain = new X509Chain();
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			chain.Build(new X509Certificate2(certificate));
			foreach (X509ChainStatus status in chain.ChainStatus) {
				if ((status.Status & X509ChainStatusFlags.NotTimeValid) != 0) {
					return (int)CertificateProblem.EXPIRED;
				}
				if ((status.Status & X509ChainStatusFlags.UntrustedRoot) != 0) {
					return (int)CertificateProblem.UNTRUSTEDROOT;
				}
				if ((status.Status & X509ChainStatusFlags.NotValidForUsage) != 0) {
					return (int)CertificateProblem.WRONG_USAGE;
				}
			}
			return certificateProblem;
		}
	}
}
