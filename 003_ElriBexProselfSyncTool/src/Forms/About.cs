namespace ElriBex.Proself.SyncTool.Forms
{
	/// <summary>
	/// SyncTool のバージョン情報
	/// </summary>
	public class About : ElriBex.Common.Form.AboutForm
	{
		public About() : base(typeof(About).Assembly)
		{
		}
	}
}
