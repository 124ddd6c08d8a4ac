/*
 * Encrypts and decrypts strings with Rijndael in CBC mode under a 256-bit key. The key is derived
 * from a passphrase and a salt equal to the host terminal's Id, so the same ciphertext meets a
 * different key on another terminal. Encrypt prefixes a fixed marker and returns Base64, and
 * Decrypt and IsEncrypt both rely on that marker. All paths share GetCryptoTransform for the key,
 * the IV and the input bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Encrypt
{
	internal partial class Encryptor : IEncryptor
	{
		private readonly string _passPhrase;
		private readonly string _saltValue;
		private readonly string _encryptTextsPassword;

		private const string _initVector = "!1A3g2D4s9K556g7";

		private readonly ILog _log;

		private const string _hashAlgorithm = "SHA256";    
		private const int _passwordIterations = 2;
		private const int _keySize = 256;                

		public Encryptor(IPluginContextWrapper pluginContext)
		{
			_passPhrase = GetPassPhrase();
			_saltValue = pluginContext.Operation.GetHostTerminal().Id.ToString();
			// Marker prepended to every plain text before encryption; IsEncrypt checks for its
			// presence after decryption.
			_encryptTextsPassword = GlobalConst.NamePlugin + _initVector + ":";
			_log = pluginContext.Log;
		}

		
		public string Encrypt(string plainText)
		{
			_log.StartMethod();

			var encryptTextsKey = _encryptTextsPassword + plainText;
            
			var encryptor = GetCryptoTransform(encryptTextsKey, true, out var plainTextBytes);

			var memoryStream = new MemoryStream();
			var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
			// Flushing the final block writes the padded last block; without it, ToArray would
			// return ciphertext missing its end.
			cryptoStream.FlushFinalBlock();


			var cipherTextBytes = memoryStream.ToArray();
                
			memoryStream.Close();
			cryptoStream.Close();

			var cipherText = Convert.ToBase64String(cipherTextBytes);
			_log.FinishMethod();
			return cipherText;
		}
		
		/// <summary>
		/// Replace removes every occurrence of the marker, including any that appears inside the
		/// original text.
		/// </summary>
		public string Decrypt(string cipherText) => GetDecrypt(cipherText).Replace(_encryptTextsPassword, string.Empty);

		public bool IsEncrypt(string cipherText)
		{
			try
			{
				return GetDecrypt(cipherText).Contains(_encryptTextsPassword);
			}
			catch
			{
				// Invalid Base64, a wrong key or bad padding all end here, so any such input
				// counts as not encrypted.
				return false;
			}		
		}

		private string GetDecrypt(string cipherText)
		{
			_log.StartMethod();
			
			var decryptTextsKey = cipherText;

			var decryptor = GetCryptoTransform(decryptTextsKey, false, out var cipherTextBytes);

			var memoryStream = new MemoryStream(cipherTextBytes);
			var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			var plainTextBytes = new byte[cipherTextBytes.Length];
			// The buffer can be sized to the ciphertext because decrypted data is never longer;
			// the returned count limits the UTF-8 decode below.
			var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                
			memoryStream.Close();
			cryptoStream.Close();

			var plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
			_log.FinishMethod();
			return plainText;
		}
        
		private ICryptoTransform GetCryptoTransform(string plainText, bool isEncrypt, out byte[] plainTextBytes)
		{
			_log.StartMethod(nameof(isEncrypt), isEncrypt);

			var initVectorBytes = Encoding.ASCII.GetBytes(_initVector);
			var saltValueBytes = Encoding.ASCII.GetBytes(_saltValue);

			plainTextBytes = isEncrypt ? Encoding.UTF8.GetBytes(plainText) : Convert.FromBase64String(plainText);

			var secretKey = new PasswordDeriveBytes(_passPhrase, 
										            saltValueBytes, 
										            _hashAlgorithm, 
										            _passwordIterations);

			// 256 / 8 gives the 32 key bytes that select 256-bit Rijndael.
			var keyBytes = secretKey.GetBytes(_keySize / 8);
			var symmetricKey = new RijndaelManaged {Mode = CipherMode.CBC};


			_log.FinishMethod();

			return isEncrypt
				? symmetricKey.CreateEncryptor(keyBytes, initVectorBytes)
				: symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
		}
	}
}
