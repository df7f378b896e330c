/*
 * Fits a key byte array to a fixed length: shorter input is copied and padded with zeros, while
 * longer input is XOR-folded from the start. For example, 5 bytes folded to size 3 give b0^b3,
 * b1^b4, b2. FileEncryption reuses the same routine.
 */
using System;

namespace ElriBex.Common.Encryption
{
	public sealed partial class StringEncryption
	{
		/// <summary>
		/// 共有キーの配列を指定サイズに合わせる
		/// 短いときは0で埋め、長いときは先頭からXORで畳み込む
		/// </summary>
		internal static Byte[] ResizeBytesArray(Byte[] bytes, int newSize)
		{
			Byte[] newBytes = new Byte[newSize];
			if (bytes.Length <= newSize)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytes[i] = bytes[i];
				}
			}
			else
			{
				int pos = 0;
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytes[pos] ^= bytes[i];
					pos++;
					if (pos >= newBytes.Length)
					{
						pos = 0;
					}
				}
			}
			return newBytes;
		}
	}

	public sealed partial class FileEncryption
	{
		private static Byte[] ResizeBytesArray(Byte[] bytes, int newSize)
		{
			return StringEncryption.ResizeBytesArray(bytes, newSize);
		}
	}
}
