/*
 * Encrypts a string with DES into Base64 text and decrypts such text back. UTF-8 is used for both
 * the text and the key, and the key and IV both come from the same key bytes. DecryptString undoes
 * each step of EncryptString in reverse order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElriBex.Common.Encryption
{
	/// <summary>
	/// StringEncryption クラスの概要の説明です。
	/// </summary>
	public sealed partial class StringEncryption
	{
		private StringEncryption()
		{
		}

		/// <summary>
		/// 文字列を暗号化する
		/// </summary>
		public static String EncryptString(String str, String key)
		{
			// 注：StringからByteへの変換は必ずUTF8で行う
			Byte[] bData = Encoding.UTF8.GetBytes(str);
      
			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
      
			Byte[] bKey = Encoding.UTF8.GetBytes(key);
      
			// ResizeBytesArray fits the key bytes to the provider's default Key and IV lengths;
			// DecryptString must do the same with the same key text.
			DES.Key = ResizeBytesArray(bKey, DES.Key.Length);
			DES.IV  = ResizeBytesArray(bKey, DES.IV.Length);
      
			MemoryStream encStream = new MemoryStream();
      
			ICryptoTransform encryptor = DES.CreateEncryptor();
      
			CryptoStream encCrypt = new CryptoStream(encStream, encryptor, CryptoStreamMode.Write );
      
			encCrypt.Write(bData, 0, bData.Length);
			// Pads and writes the last block to encStream; without this, ToArray would be missing
			// the padded final block.
			encCrypt.FlushFinalBlock(); //おまじない(?)
      
			Byte[] bResult = encStream.ToArray();
      
			encCrypt.Close();
			encStream.Close();
      
			//注：暗号化された文字列はbase64に変換してからStringに渡す
			return Convert.ToBase64String(bResult);
		}

		/// <summary>
		/// 文字列を復号化する
		/// </summary>
		/// <param name="str">Base64形式の暗号化された文字列</param>
		/// <param name="key">キー</param>
		/// <returns>複合化された文字列</returns>
		public static String DecryptString(String str, String key)
		{
			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
      
			Byte[] bKey = Encoding.UTF8.GetBytes(key);
      
			DES.Key = ResizeBytesArray(bKey, DES.Key.Length);
			DES.IV  = ResizeBytesArray(bKey, DES.IV.Length);
      
			// Base64を元のByte[]に戻す
			Byte[] bData = Convert.FromBase64String(str);
      
			MemoryStream decStream = new MemoryStream(bData);
      
			ICryptoTransform decryptor = DES.CreateDecryptor();
      
			CryptoStream decCrypt = new CryptoStream(decStream, decryptor, CryptoStreamMode.Read );
      
			// 複合化データから文字列を取り出す
			StreamReader sr = new StreamReader(decCrypt, Encoding.UTF8);
      
			// Reads until the CryptoStream ends, which removes the padding, and decodes the bytes
			// as UTF-8.
			String strResult = sr.ReadToEnd();
      
			sr.Close();
			decCrypt.Close();
			decStream.Close();
      
			return strResult;
		}
	}
}
