/*
 * Encrypts and decrypts strings with AES and returns Base64 text. Both directions build the cipher
 * the same way in CreateCryptor. PBKDF2 over the key string, salted with the key's own ASCII
 * bytes, yields the 256-bit key and the IV. The same key string therefore always gives the same
 * cipher, and UnprotectForPortal reverses ProtectForPortal.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GarneRel.UI.PortalAuthentication
{
    public static class PortalCryptography
    {
        public static string ProtectForPortal(this string value, string key)
        {
            var aes = CreateCryptor(key);
            var encrypt = Encrypt(value, aes);
            return encrypt;
        }

        public static string UnprotectForPortal(this string value, string key)
        {
            var aes = CreateCryptor(key);
            var decrypt = Decrypt(value, aes);
            return decrypt;
        }

        private static string Encrypt(string value, Aes cryptor)
        {
            if (value == null) return null;
            // Null in gives null out; otherwise the UTF-8 bytes are encrypted and Base64-encoded
            // without line breaks.
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(value), cryptor), Base64FormattingOptions.None);
        }

        private static byte[] Encrypt(byte[] value, Aes cryptor)
        {
            if (value == null) return null;

            var memoryStream = new MemoryStream();
            // Disposing the CryptoStream writes the padded final block, so ToArray must run after
            // this block ends; MemoryStream.ToArray still works after disposal.
            using (var encryptor = new CryptoStream(memoryStream, cryptor.CreateEncryptor(), CryptoStreamMode.Write))
            {
                encryptor.Write(value, 0, value.Length);
            }

            return memoryStream.ToArray();
        }
        
        private static string Decrypt(string value, Aes cryptor)
        {
            // Bad Base64 or a null value throws here, outside the catch in the byte overload.
            var decrypt = Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(value), cryptor));
            return decrypt;
        }

        private static byte[] Decrypt(byte[] value, Aes cryptor)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // As in Encrypt, disposal flushes the final block and removes the padding
                    // before the bytes are read back.
                    using (var encryptor = new CryptoStream(memoryStream, cryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        encryptor.Write(value, 0, value.Length);
                    }
                    return memoryStream.ToArray();
                }
            }
            catch (Exception)
            {
                // A wrong key or corrupted data ends here as an empty array, which the string
                // overload turns into an empty string.
                return new byte[0];
            }
        }

        private static Aes CreateCryptor(string key)
        {
            // The Rfc2898DeriveBytes constructor also rejects a salt under 8 bytes, so a key
            // shorter than 8 ASCII characters throws there.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A key must be configured.", nameof(key));
            }

            var encodingKey = Encoding.ASCII.GetBytes(key);

            // With a fixed salt and 100 iterations, the same key string always produces the same
            // byte sequence for both the AES key and the IV.
            var deriveBytes = new Rfc2898DeriveBytes(key, encodingKey, 100);

            var aes = Aes.Create();

            if (aes == null)
            {
                throw new CryptographicException("Unable to create Aes Encryption algorithm.");
            }

            // Set before Key so that a 32-byte key is accepted.
            aes.KeySize = 256;
            aes.Key = deriveBytes.GetBytes(32);
            aes.IV = aes.GetIV(deriveBytes.Salt);

            return aes;
        }

        private static byte[] GetIV(this Aes aes, byte[] salt)
        {
            // AES's 128-bit block gives a 16-byte IV. A 10-byte salt produces bytes 0 to 9
            // followed by bytes 0 to 5. The salt always has at least 8 bytes, so the modulo never
            // divides by zero.
            var ivLength = aes.BlockSize/8;
            if (salt.Length == ivLength)
            {
                return salt;
            }
            else if (salt.Length > ivLength)
            {
                return salt.Take(ivLength).ToArray();
            }
            else
            {
                return Enumerable.Range(0, ivLength).Select(i => salt[i%salt.Length]).ToArray();
            }
        }
    }
}
