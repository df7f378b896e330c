namespace ElriBex.Common.CommandLine
{
	/// <summary>
	/// CommandLineOption の概要の説明です。
	/// </summary>
	public class CommandLineOption
	{
		/// <summary>
		/// Has no members, and CommandLineParser does not use it.
		/// </summary>
		public CommandLineOption()
		{
		}
	}
}
