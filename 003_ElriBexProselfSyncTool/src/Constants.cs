using System.Reflection;
using ElriBex.Common.Resource;
using ElriBex.Proself.SyncTool;
using System.Security.Principal;

namespace ElriBex.Proself.SyncTool
{
	public class Constants
	{
		// レジストリ定数
		public const string REG_PATH = @"Software\ElriBex\Proself SyncTool";
		public const string LANG_REG_KEY = "Language";

		// ディレクトリパス定数
		public const string APPLICATION_PATH = @"ElriBex\Proself SyncTool";

		// その他定数
		public const string INI_FILE_NAME = "sync.ini";
		/// <summary>
		/// File name of the binary record that ReadSyncInfo and WriteSyncInfo use.
		/// </summary>
		public const string SYNCINFO_FILE_NAME = "sync.psi";
		public const string HELP_FILE = "SyncTool.chm";
		public const string RESOURCE_FILE = "SyncToolResource";
		public const string DEFAULT_NAMESPACE = "ElriBex.Proself.SyncTool";
		public const string COMMANDLINE_HELP_FILE = "ConsoleHelp.txt";

		/// <summary>
		/// Name of the system mutex that Main holds to detect a second running copy.
		/// </summary>
		public const string MUTEX_NAME = "Proself SyncTool";

		private Constants()
		{
		}

		/// <summary>
		/// リソースファイルを読み込む
		/// </summary>
		public static void LoadResource()
		{
			// Loads the localized strings from this assembly. Call it before any message is shown.
			ResourceMessage.LoadResource(DEFAULT_NAMESPACE, RESOURCE_FILE, Assembly.GetExecutingAssembly());
		}
	}
}
