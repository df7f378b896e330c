/*
 * Holds fixed strings for the registry path, language key, namespaces, resource name and log file,
 * and loads the RESOURCE_FILE resource from the executing assembly under DEFAULT_NAMESPACE.
 */
namespace ElriBex.Proself {
	public class Constants {


		public const string APPLICATION_PATH = "ElriBex\\Proself Client";
		public const string REG_PATH         = "Software\\ElriBex\\Proself Client";
		public const string LANG_REG_KEY     = "Language";
		public const string NG_NAMESPACE     = "http://www.vendor.example/proself/";
		
		public const string RESOURCE_FILE = "OblaNexResource"; 

		public static void LoadResource() {
			ElriBex.Common.Resource.ResourceMessage.LoadResource(
				Constants.DEFAULT_NAMESPACE,
				Constants.RESOURCE_FILE,
				System.Reflection.Assembly.GetExecutingAssembly());
		}
		public const string DEFAULT_NAMESPACE = "ElriBex.Proself";
		public const string DEFAULT_LOGFILE	= "log.txt";

		/// <summary>
		/// Calls LoadResource once before the first static method call or instance creation;
		/// reading the const fields alone does not trigger it.
		/// </summary>
		static Constants() {
			LoadResource();
		}

	}
}
