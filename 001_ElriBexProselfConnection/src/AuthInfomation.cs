namespace ElriBex.Proself.Connection {
	/// <summary>
	/// 認証情報（ユーザーアカウントとパスワード）
	/// </summary>
	public class AuthInfomation {
		private string usrAcc = "";
		private string password = "";

		/// <summary>
		/// ユーザーアカウント
		/// </summary>
		public string UsrAcc {
			get { return usrAcc; }
			set { usrAcc = value; }
		}

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password {
			get { return password; }
			set { password = value; }
		}

		public AuthInfomation() {
		}
	}
}
