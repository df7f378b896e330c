/*
 * Keeps a static table of ResourceManagers keyed by namespace. GetMessage uses the longest
 * registered namespace that prefixes a type's full name and looks up "TypeName.NN", returning a
 * bracketed placeholder when nothing is found.
 */
using System;
using System.Collections;
using System.Resources;
using System.Reflection;

namespace ElriBex.Common.Resource
{
	/// <summary>
	/// ResourceMessage の概要の説明です。
	/// </summary>
	public class ResourceMessage
	{
		private static Hashtable resourceManagers = new Hashtable();

		public const string DEFAULT_LANGUAGE="ja";

		private ResourceMessage()
		{
		}
	
		public static string GetMessage(object o, int no)
		{
			return GetMessage(o.GetType(), no);
		}

		public static string GetMessage(Type type, int number)
		{
			try {
				String typeN = type.ToString();
				String baseName = "";
				foreach (String baseN in resourceManagers.Keys) {
					// Plain prefix match: with "A" and "A.B" registered, type A.B.Foo uses "A.B".
					if (typeN.StartsWith(baseN)
						&& baseName.Length < baseN.Length) {
						baseName = baseN;
					}
				}
			
				String num = null;
				// Numbers below 10 get a leading zero, so 3 becomes "03" and the key is
				// "A.B.Foo.03".
				if (number < 10) {
					num = "0" + number;			
				} else {
					num = number.ToString();
				}

				if (baseName.Length == 0) {
					return String.Format("[Missing Message {0}.{1}]\r\nResource is not loaded",
										 typeN, num);
				}

				ResourceManager rm = (ResourceManager) resourceManagers[baseName];
				String message = rm.GetString(String.Format("{0}.{1}", typeN, num));
				if (message != null) {
					// Literal backslash-r sequences in the text are removed, and literal
					// backslash-n sequences become newlines.
					return message.Replace("\\r", "").Replace("\\n", "\n");
				} else {
					return String.Format("[Missing Message {0}.{1}]", typeN, num);
				}
			}catch(System.Exception) {
				return String.Format("[Missing Message(Exception) {0}.{1}]", type.ToString(), number);
			}
		}
		
		public static void LoadResource(string nameSpace, string resouce,Assembly asm)
		{
			ResourceManager rm;
			rm = new ResourceManager(nameSpace+"."+resouce,asm);
			// Registering the same namespace again replaces its manager.
			resourceManagers[nameSpace] = rm;
		}
	}
}
