/*
 * Sync actions per file; the unnumbered NoOperate and Cancel take 4 and 5.
 */
namespace ElriBex.Proself.SyncTool.OperateManager
{
	/// <summary>
	/// ファイル操作の種類
	/// </summary>
	public enum FileOperate
	{
		Conform = 0,
		Upload = 1,
		Download = 2,
		Delete = 3,
		NoOperate,
		Cancel
	}
}
