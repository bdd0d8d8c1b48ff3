/*
 * Encrypts and decrypts strings with TripleDES, turning text into Base64 and back again. Both
 * methods rebuild the same key on every call by MD5-hashing Passphrase. Decrypt can therefore read
 * only what Encrypt produced while Passphrase held the same value. Failures are logged through
 * Logging.AddNew and then rethrown.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using GarneRel.Entity;

namespace GarneRel.Core
{
    public class Crypt
    {
        private static string Passphrase = "encryptionkey";

        #region Encrypt methods
        /// <summary>
        /// Encrypt string.
        /// </summary>
        /// <param name="value">String to encrypt.</param>
        /// <returns>Encrypted string.</returns>
        public static string Encrypt(string value)
        {
            try
            {
                // Empty input returns empty without touching the providers. Null passes this check
                // and makes GetBytes throw, which lands in the catch below.
                if (value == "")
                {
                    return "";
                }

                byte[] results;
                UTF8Encoding utf8 = new UTF8Encoding();
                MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
                // MD5 yields 16 bytes, which TripleDES accepts as a two-part key. Decrypt repeats
                // this derivation exactly, so the two keys match.
                byte[] md5Hash = hashProvider.ComputeHash(utf8.GetBytes(Passphrase));
                TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();
                tdesAlgorithm.Key = md5Hash;
                tdesAlgorithm.Mode = CipherMode.ECB;
                // ECB uses no IV, so only the key has to match between Encrypt and Decrypt. PKCS7
                // pads to 8-byte blocks: 5 input bytes become 8 (12 Base64 characters), while 8
                // input bytes gain a full padding block and become 16 (24 characters).
                tdesAlgorithm.Padding = PaddingMode.PKCS7;
                byte[] dataToEncrypt = utf8.GetBytes(value);
                try
                {
                    ICryptoTransform encryptor = tdesAlgorithm.CreateEncryptor();
                    results = encryptor.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
                }
                finally
                {
                    // Runs even when the transform throws, so both providers are released either
                    // way.
                    tdesAlgorithm.Clear();
                    hashProvider.Clear();
                }
                return Convert.ToBase64String(results);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Settings, "Error in core.Crypt.Encrypt. Error: " + ex.Message, LogLevel.Error);
                // A bare throw keeps the original exception type and stack trace for the caller.
                throw;
            }
        }
        #endregion

        #region Decrypt methods
        /// <summary>
        /// Decrypt string.
        /// </summary>
        /// <param name="value">String to decrypt.</param>
        /// <returns>Decrypted string.</returns>
        public static string Decrypt(string value)
        {
            try
            {
                if (value == "")
                {
                    return "";
                }

                byte[] results;
                UTF8Encoding utf8 = new UTF8Encoding();
                MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
                byte[] md5Hash = hashProvider.ComputeHash(utf8.GetBytes(Passphrase));
                TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();
                tdesAlgorithm.Key = md5Hash;
                tdesAlgorithm.Mode = CipherMode.ECB;
                tdesAlgorithm.Padding = PaddingMode.PKCS7;
                // Input that is not Base64 makes FromBase64String throw FormatException.
                // Ciphertext made under another key usually fails the padding check in
                // TransformFinalBlock with a CryptographicException.
                byte[] dataToDecrypt = Convert.FromBase64String(value);
                try
                {
                    ICryptoTransform decryptor = tdesAlgorithm.CreateDecryptor();
                    results = decryptor.TransformFinalBlock(dataToDecrypt, 0, dataToDecrypt.Length);
                }
                finally
                {
                    tdesAlgorithm.Clear();
                    hashProvider.Clear();
                }
                return utf8.GetString(results);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Settings, "Error in core.DPAPICrypt.Decrypt. Error: " + ex.Message, LogLevel.Error);
                throw;
            }
        }
        #endregion
    }
}
