/*
 * Asks the shell, through Shell32.SHGetFileInfo, for a file's small or large icon or its type
 * name. Each method fills an SHFILEINFO using flags from ShellFileInfoFlags and reads one field
 * back. The icon methods return a managed copy and destroy the shell's handle, so callers own only
 * the copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace ElriBex.Common.File
{
	#region SHGFI の定義
	/// <summary>
	/// Bit flags combined with | and passed to SHGetFileInfo; the values must stay equal to the
	/// native SHGFI constants.
	/// </summary>
	public enum ShellFileInfoFlags
	{
		/// <summary>
		/// アイコンを取得する
		/// </summary>
		SHGFI_ICON              = 0x000000100,
		/// <summary>
		/// 表示名を取得する
		/// </summary>
		SHGFI_DISPLAYNAME       = 0x000000200,
		SHGFI_TYPENAME          = 0x000000400,
		SHGFI_ATTRIBUTES        = 0x000000800,
		SHGFI_ICONLOCATION      = 0x000001000,
		SHGFI_EXETYPE           = 0x000002000,
		SHGFI_SYSICONINDEX      = 0x000004000,
		SHGFI_LINKOVERLAY       = 0x000008000,
		SHGFI_SELECTED          = 0x000010000,
		SHGFI_ATTR_SPECIFIED    = 0x000020000,
		/// <summary>
		/// This value is zero, so adding it to a flag set changes nothing; the shell returns a
		/// large icon whenever SHGFI_SMALLICON is absent.
		/// </summary>
		SHGFI_LARGEICON         = 0x000000000,
		SHGFI_SMALLICON         = 0x000000001,
		SHGFI_OPENICON          = 0x000000002,
		SHGFI_SHELLICONSIZE     = 0x000000004,
		SHGFI_PIDL              = 0x000000008,
		SHGFI_USEFILEATTRIBUTES = 0x000000010,
	}
	#endregion
	/// <summary>
	/// Field order, sizes and CharSet must mirror the native structure, because the call writes
	/// into it and its size is passed from Marshal.SizeOf.
	/// </summary>
	[StructLayout( LayoutKind.Sequential,CharSet=CharSet.Auto)]
	public struct SHFILEINFO
	{
		public IntPtr hIcon;
		public int iIcon;
		public int dwAttributes;
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 260 )]
		public string szDisplayName;
		[MarshalAs( UnmanagedType.ByValTStr,SizeConst=80)]
		public string szTypeName;
	}

	/// <summary>
	/// FileInfo の概要の説明です。
	/// </summary>
	public sealed class FileInfo
	{
		private FileInfo()
		{
		}

		public static Icon GetSmallFileIcon( string filePath )
		{
			SHFILEINFO fileInfo = new SHFILEINFO();
			ShellFileInfoFlags flags = ShellFileInfoFlags.SHGFI_ICON | ShellFileInfoFlags.SHGFI_SMALLICON;
			Shell32.SHGetFileInfo( filePath, 0, out fileInfo, Marshal.SizeOf( typeof( SHFILEINFO ) ), flags );
			// 複製を返し、シェルが作ったアイコンハンドルは破棄する
			Icon icon = (Icon)Icon.FromHandle( fileInfo.hIcon ).Clone();
			Shell32.DestroyIcon( fileInfo.hIcon );
			return icon;
		}

		public static Icon GetLargeFileIcon( string filePath )
		{
			SHFILEINFO fileInfo = new SHFILEINFO();
			ShellFileInfoFlags flags = ShellFileInfoFlags.SHGFI_ICON | ShellFileInfoFlags.SHGFI_LARGEICON;
			Shell32.SHGetFileInfo( filePath, 0, out fileInfo, Marshal.SizeOf( typeof( SHFILEINFO ) ), flags );
			// 複製を返し、シェルが作ったアイコンハンドルは破棄する
			Icon icon = (Icon)Icon.FromHandle( fileInfo.hIcon ).Clone();
			Shell32.DestroyIcon( fileInfo.hIcon );
			return icon;
		}

		public static string GetTypeName( string filePath )
		{
			SHFILEINFO fileInfo = new SHFILEINFO();
			ShellFileInfoFlags flags = ShellFileInfoFlags.SHGFI_TYPENAME;
			Shell32.SHGetFileInfo( filePath, 0, out fileInfo, Marshal.SizeOf( typeof( SHFILEINFO ) ), flags );
			// Only the type-name flag is set, so no icon handle is created and nothing needs
			// destroying.
			return fileInfo.szTypeName;
		}
	}
}
