/*
 * Holds P/Invoke declarations for shell and user32 functions; FileInfo uses SHGetFileInfo and
 * DestroyIcon from here.
 */
using System;
using System.Runtime.InteropServices;

namespace ElriBex.Common.File
{
	/// <summary>
	/// Shell32 の概要の説明です。
	/// </summary>
	[ComVisible(false),CLSCompliant(false)]
	public sealed class Shell32
	{
		/// <summary>
		/// CharSet.Auto here must match SHFILEINFO's, so the string buffers marshal with the same
		/// character width.
		/// </summary>
		[
			DllImport("Shell32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(
			string filePath,
			int fileAttributes,
			out SHFILEINFO fileInfo,
			int countBytesFileInfo,
			ShellFileInfoFlags flags );
		
		[DllImport( "USER32.DLL" )]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, UInt32 bRevert);
		[DllImport( "USER32.DLL" )]
		public static extern UInt32 RemoveMenu(IntPtr hMenu,UInt32 nPosition, UInt32 wFlags);
		[DllImport( "USER32.DLL" )]
		internal static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// Values for RemoveMenu: MF_BYCOMMAND makes nPosition a command ID, and SC_CLOSE is the
		/// system menu's Close command.
		/// </summary>
		internal const uint SC_CLOSE = 0xF060;
		internal const uint MF_BYCOMMAND = 0x00000000;
		/// <summary>
		/// .exeファイルのアイコンを取り出す
		/// </summary>
		[DllImport("shell32.dll")]
		internal static extern IntPtr ExtractAssociatedIcon(
			IntPtr hInst,
			[MarshalAs(UnmanagedType.LPStr)]string lpIconPath,
			ref int lpiIcon);

		private Shell32()
		{
		}
	}
}
