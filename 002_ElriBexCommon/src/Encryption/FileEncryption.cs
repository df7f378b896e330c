/*
 * Encrypts a whole file with DES into a sibling file ending in ".enc" and decrypts it back. Both
 * the DES key and the IV come from the same UTF-8 bytes of the key text, so decryption needs the
 * same key text. Both methods overwrite any existing output file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ElriBex.Common.Encryption
{
	public sealed partial class FileEncryption
	{
		private FileEncryption()
		{
		}

	    public static void EncryptFile(string fileName, string key)
	    {
	      FileStream srcStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

	      // The whole source is read into memory before encryption starts.
	      Byte[] byteData = new Byte[srcStream.Length];

	      srcStream.Read( byteData, 0, byteData.Length );
	      srcStream.Close();

	      DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

	      Byte[] byteKey = Encoding.UTF8.GetBytes(key);

	      // ResizeBytesArray fits the key text's bytes to the lengths the provider reports for its
	      // default Key and IV.
	      DES.Key = ResizeBytesArray(byteKey, DES.Key.Length);
	      DES.IV  = ResizeBytesArray(byteKey, DES.IV.Length);

	      string encFile = fileName + ".enc";
	      FileStream dstStream = new FileStream( encFile, FileMode.Create, FileAccess.Write );
	      ICryptoTransform encrypt = DES.CreateEncryptor();
	      
	      CryptoStream csEncrypt = new CryptoStream(dstStream, encrypt, CryptoStreamMode.Write );

	      csEncrypt.Write( byteData, 0, byteData.Length );

	      // Closing the CryptoStream writes the final padded block to dstStream.
	      csEncrypt.Close();
	      dstStream.Close();
	    }

	    public static void DecryptFile(string fileName, string key)
	    {
	      DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

	      Byte[] byteKey = Encoding.UTF8.GetBytes(key);

	      // Must derive Key and IV exactly as EncryptFile does.
	      DES.Key = ResizeBytesArray(byteKey, DES.Key.Length);
	      DES.IV  = ResizeBytesArray(byteKey, DES.IV.Length);

	      FileStream srcStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
	      ICryptoTransform decrypt = DES.CreateDecryptor();
	    
	      CryptoStream csDecrypt = new CryptoStream(srcStream, decrypt, CryptoStreamMode.Read );

	      string decFile;

		  // A ".enc" suffix in any letter case is stripped, so "data.txt.ENC" becomes "data.txt";
		  // any other name gets ".dec" appended.
		  if (fileName.ToLower().EndsWith(".enc"))
		  {
			  decFile = fileName.Substring( 0, fileName.Length - 4);
		  }
		  else
		  {
			  decFile = fileName + ".dec";
		  }

	      FileStream dstStream = null;
	      // 鍵違いや壊れたファイルで復号が例外になっても、両方のファイルを閉じる
	      try
	      {
	        dstStream = new FileStream( decFile,  FileMode.Create, FileAccess.Write );

		    Byte[] buffer = new Byte[256];

	        // Reads decrypted bytes in 256-byte pieces until Read returns 0 at the end of the
	        // source.
	        while( true )
	        {
	          int readSize = csDecrypt.Read(buffer, 0, buffer.Length );

	          if( readSize<=0 ){
	            break;
	          }

	          dstStream.Write( buffer, 0, readSize );
	        }

	        csDecrypt.Close();
	      }
	      finally
	      {
	        srcStream.Close();
	        if( dstStream != null ) dstStream.Close();
	      }
	    }
	}
}
