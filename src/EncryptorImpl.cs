/*
 * PassThroughtEncryptor returns strings unchanged. EncryptorImpl encrypts UTF-8 text with
 * Rijndael, using keyArray, ECB mode and PKCS7 padding, then Base64-encodes the bytes. Decrypt
 * reverses these steps, so its input must be Base64 made with the same key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class PassThroughtEncryptor : Encryptor {
	public PassThroughtEncryptor() {}

	public string Encrypt(string plainText) {
		return plainText;
	}
 
	public string Decrypt(string cipherText) {
		return cipherText;
	}
}

public class EncryptorImpl : Encryptor {
    /// <summary>
    /// The key is the UTF-8 bytes of this string; Rijndael takes 16, 24 or 32 byte keys, so any
    /// change must keep one of those lengths.
    /// </summary>
    private byte[] keyArray = UTF8Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");

	public EncryptorImpl() { }

	public string Encrypt(string toEncrypt) {
		byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

		RijndaelManaged rDel = new RijndaelManaged();

		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

		return Convert.ToBase64String(resultArray, 0, resultArray.Length);
	}
 
	public string Decrypt(string toDecrypt) {
		// Input that is not valid Base64 throws FormatException here.
		byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

		RijndaelManaged rDel = new RijndaelManaged();

		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

		return UTF8Encoding.UTF8.GetString(resultArray);
	}
}
