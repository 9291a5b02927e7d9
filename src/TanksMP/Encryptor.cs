/*
 * Converts strings to Base64 DES ciphertext and back through static calls that read the settings
 * of the instance set in Awake, returning the text unchanged when its encrypt flag is off. Encrypt
 * appends the device identifier before encrypting and Decrypt strips it afterwards, so a component
 * must have woken before either call.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace TanksMP
{
	public class Encryptor : MonoBehaviour 
	{
		private static Encryptor instance;
		public bool encrypt = false;
		public string secret = "abcd1234";

		void Awake()
		{
			instance = this;
		}

		public static Encryptor GetInstance()
		{
			return instance;
		}

		public static string Encrypt(string toEncrypt)
		{
			if (!instance.encrypt) return toEncrypt;

			toEncrypt += SystemInfo.deviceUniqueIdentifier;

			// DES takes an 8-byte key, so secret must encode to exactly 8 UTF-8 bytes or assigning
			// Key throws.
			byte[] key = Encoding.UTF8.GetBytes(instance.secret);
			byte[] inputData = Encoding.UTF8.GetBytes(toEncrypt);
			byte[] encrypted = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = key;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform ct = des.CreateEncryptor();
			encrypted = ct.TransformFinalBlock(inputData, 0, inputData.Length);

			return System.Convert.ToBase64String (encrypted, 0, encrypted.Length);
		}

		public static string Decrypt(string toDecrypt)
		{
			if (!instance.encrypt) return toDecrypt;

			byte[] key = Encoding.UTF8.GetBytes(instance.secret);
			byte[] inputData = System.Convert.FromBase64String(toDecrypt);
			byte[] decrypted = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = key;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;
			
			ICryptoTransform ct = des.CreateDecryptor();
			decrypted = ct.TransformFinalBlock(inputData, 0, inputData.Length);
			
			// Replace removes every occurrence of this device's identifier, so the input is
			// restored only on the device that encrypted it.
			return Encoding.UTF8.GetString (decrypted, 0, decrypted.Length).Replace(SystemInfo.deviceUniqueIdentifier, string.Empty);
		}
	}
}
