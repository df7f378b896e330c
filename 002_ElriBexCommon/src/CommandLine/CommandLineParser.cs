/*
 * Parses the argument array once, in the constructor, into option names and the values that follow
 * each one; the query methods only read what Parse built.
 */
using System;
using System.Collections;

namespace ElriBex.Common.CommandLine
{
	/// <summary>
	/// CommandLineParser の概要の説明です。
	/// http://www.atmarkit.co.jp/fdotnet/dotnettips/106cmdoption/cmdoption.html
	/// </summary>
	public class CommandLineParser
	{
		private Hashtable param;
		private ArrayList options;

		public CommandLineParser(string[] arg)
		{
			Parse(arg);
		}

		public bool HasOption(string option)
		{
			return options.Contains(option);
		}

		public string GetSingleParameter(object option)
		{
			string[] res = GetParameter(option);
			if (res != null && res.Length > 0)
			{
				return res[0];
			}
			return null;
		}

		public string[] GetParameter(object option)
		{
			if (param[option] != null)
			{
				return (string[])((ArrayList)param[option]).ToArray(typeof(string));
			}
			return null;
		}

		private void Parse(string[] arg)
		{
			param = new Hashtable();
			options = new ArrayList();

			string key = null;
			foreach (string s in arg)
			{
				// オプションかどうかを判定する
				if ((s.StartsWith("-") || s.StartsWith("/")) && s.Length >= 2)
				{
					// An argument that begins with '-' or '/' and is at least two characters long
					// names the current option, with the prefix removed.
					key = s.Substring(1, s.Length - 1);
					options.Add(key);
					continue;
				}

				// Values before the first option are ignored; "-o a b /v" yields options o and v,
				// with o holding a and b.
				if (key != null)
				{
					if (param[key] != null)
					{
						ArrayList list = (ArrayList)param[key];
						list.Add(s);
					}
					else
					{
						ArrayList list = new ArrayList();
						list.Add(s);
						param.Add(key, list);
					}
				}
			}
		}
	}
}
