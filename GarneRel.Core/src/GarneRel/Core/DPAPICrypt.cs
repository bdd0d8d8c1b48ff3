using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace GarneRel.Core
{
    /// <summary>
    /// Class from the code sample from MSDN. To be used for encrypting sensitive data in the Portal settings.
    /// </summary>
    public class DPAPICrypt
    {
        #region Private constants
        // These constants may be changed without breaking existing hashes.
        private const int SALT_BYTE_SIZE = 24;
        /// <summary>
        /// Output length for PBKDF2; with SALT_BYTE_SIZE it fixes the 24-byte length of the key
        /// that CreateRandomByteHash returns.
        /// </summary>
        private const int HASH_BYTE_SIZE = 24;
        private const int PBKDF2_ITERATIONS = 1000;

        // These constants define the encoding and may not be changed.
        private const int ITERATION_INDEX = 0;
        /// <summary>
        /// SALT_INDEX and PBKDF2_INDEX are field positions for a delimited hash format; nothing in
        /// this class reads or writes that format.
        /// </summary>
        private const int SALT_INDEX = 1;
        private const int PBKDF2_INDEX = 2;
        #endregion

        #region Private fields
        /// <summary>
        /// Thread-static, so each thread has its own copy; each Encrypt/Decrypt overwrites it
        /// just before Protect or Unprotect reads it on the same thread, so calls running at the
        /// same time on other threads cannot pick up each other's entropy.
        /// </summary>
        [ThreadStatic]
        private static byte[] s_aditionalEntropy = null;
        #endregion

        #region Public methods

        /// <summary>
        /// Creates a random 24-byte salt which can be used as secret key for an encryption instance.
        /// </summary>
        /// <returns></returns>
        public static byte[] CreateRandomByteHash()
        {
            // Generate a random salt
            RNGCryptoServiceProvider csprng = new RNGCryptoServiceProvider();
            // The salt comes from the cryptographic generator; the password below only adds input
            // for PBKDF2 and is not what makes the output unpredictable.
            byte[] salt = new byte[SALT_BYTE_SIZE];
            csprng.GetBytes(salt);
            // Create a password from the current date/time ticks multiplied by a hash code
            String password = (DateTime.Now.Ticks * RandomNumberGenerator.Create().GetHashCode()).ToString();
            // Hash the password with the salt
            byte[] hash = PBKDF2(password, salt, PBKDF2_ITERATIONS, HASH_BYTE_SIZE);

            // The result is a 24-byte PBKDF2 output, not the salt, so it can be used directly as
            // key material.
            return hash;
        }

        /// <summary>
        /// Turns a string into a byte array.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static byte[] GetBytes(string str)
        {
            // Copies the raw UTF-16 code units, 2 bytes per char: "ab" becomes 4 bytes. This is
            // not compatible with the UTF-8 encoding used by Encrypt and Decrypt.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Turns a byte array into a string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string GetString(byte[] bytes)
        {
            // Integer division drops an odd last byte from chars, but BlockCopy still copies
            // bytes.Length bytes, so an odd-length array throws.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Encrypts the string value using the Data Protection API, with a random customer generated key.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Encrypt(string value)
        {
            // A null or empty input returns an empty string without touching the settings or
            // calling DPAPI.
            string encryptedValue = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // get the aditional entropy set in the settings
                    if(string.IsNullOrEmpty(Settings.CustomerKey)) Settings.CustomerKey = DateTime.Now.Ticks + Guid.NewGuid().ToString().Replace("-", "");

                    // get bytes for additional entropy
                    s_aditionalEntropy = System.Text.UTF8Encoding.UTF8.GetBytes(Settings.CustomerKey);

                    // now start the encrytpiona process
                    byte[] raw = System.Text.UTF8Encoding.UTF8.GetBytes(value);

                    // Protect returns null on a CryptographicException, and Convert.ToBase64String
                    // then throws ArgumentNullException, which the catch below logs and rethrows.
                    byte[] secure = DPAPICrypt.Protect(raw);

                    encryptedValue = Convert.ToBase64String(secure);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so callers still see the failure.
                Logging.AddNew(LogType.Settings, "Error in DPAPICrypt.Encrypt. Error: " + ex.Message, LogLevel.Error);
                throw;
            }

            return encryptedValue;
        }

        /// <summary>
        /// Encrypts the string value using the Data Protection API using a security key provided.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="customerKey"></param>
        /// <returns></returns>
        public static string Encrypt(string value, string customerKey)
        {
            // Unlike the one-argument overload, empty input throws here instead of returning an
            // empty string.
            if(string.IsNullOrEmpty(value) || string.IsNullOrEmpty(customerKey)) throw new ArgumentException("A value and a key must be provided.");

            string encryptedValue = string.Empty;

            // get bytes for additional entropy
            s_aditionalEntropy = System.Text.UTF8Encoding.UTF8.GetBytes(customerKey);

            // now start the encrytpiona process
            byte[] raw = System.Text.UTF8Encoding.UTF8.GetBytes(value);

            // The entropy set just above is left in the static field and becomes the default for
            // later Protect and Unprotect calls.
            byte[] secure = DPAPICrypt.Protect(raw);

            encryptedValue = Convert.ToBase64String(secure);

            return encryptedValue;
        }

        /// <summary>
        /// Decryts the encrypted string value using the Data Protection API and the customer key on the settings.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Decrypt(string value)
        {
            // Empty or null input returns an empty string. A value whose DPAPI unprotect fails
            // also returns an empty string, because Unprotect returns null.
            string decryptedValue = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // get the aditional entropy set in the settings
                    if (!string.IsNullOrEmpty(Settings.CustomerKey)) s_aditionalEntropy = System.Text.UTF8Encoding.UTF8.GetBytes(Settings.CustomerKey);

                    // Throws FormatException for input that is not Base64; the catch logs it and
                    // rethrows.
                    byte[] raw = Convert.FromBase64String(value);
                    byte[] secure = DPAPICrypt.Unprotect(raw);
                    if (secure != null)
                    {
                        decryptedValue = UTF8Encoding.UTF8.GetString(secure);
                    }
                }
            }
            catch(Exception ex)
            {
                Logging.AddNew(LogType.Settings, "Error in DPAPICrypt.Decrypt. Error: " + ex.Message, LogLevel.Error);
                throw;
            }

            return decryptedValue;
        }

        /// <summary>
        /// Decryts the encrypted string value using the Data Protection API using a provided key.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Decrypt(string value, string key)
        {
            string decryptedValue = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // get the aditional entropy - first check if an explicit key was sent to the method.
                    if(!string.IsNullOrEmpty(key)) s_aditionalEntropy = System.Text.UTF8Encoding.UTF8.GetBytes(key);
                    // no key was sent, but there is one on the settings database table.
                    else if (!string.IsNullOrEmpty(Settings.CustomerKey)) s_aditionalEntropy = System.Text.UTF8Encoding.UTF8.GetBytes(Settings.CustomerKey);

                    // If both key and Settings.CustomerKey are empty, the entropy left over from
                    // the previous call is used. The data only decrypts if that entropy matches
                    // the entropy used to encrypt it.
                    byte[] raw = Convert.FromBase64String(value);
                    byte[] secure = DPAPICrypt.Unprotect(raw);
                    if (secure != null)
                    {
                        decryptedValue = UTF8Encoding.UTF8.GetString(secure);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Settings, "Error in DPAPICrypt.Decrypt. Error: " + ex.Message, LogLevel.Error);
                throw;
            }

            return decryptedValue;
        }

        /// <summary>
        /// Protects the byte array using the Data Protection API.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Protect(byte[] data)
        {
            // LocalMachine scope: any process on this machine can decrypt with the same entropy,
            // and the data cannot be decrypted on another machine.
            try
            {
                // Encrypt the data and store the result in a new byte array.
                // The original data remains unchanged.
                return ProtectedData.Protect(data, s_aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                // Returns null instead of throwing; callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Unprotects the byte array using the Data Protection API.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                // Decrypt the data and store the result in a new byte array.
                // The original data remains unchanged.
                return ProtectedData.Unprotect(data, s_aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                // Decrypt treats null as "no value" and returns an empty string.
                return null;
            }
        }

        /// <summary>
        /// Computes the PBKDF2-SHA1 hash of a password.
        /// </summary>
        /// <param name="password">The password to hash.</param>
        /// <param name="salt">The salt.</param>
        /// <param name="iterations">The PBKDF2 iteration count.</param>
        /// <param name="outputBytes">The length of the hash to generate, in bytes.</param>
        /// <returns>A hash of the password.</returns>
        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            // The two-argument Rfc2898DeriveBytes uses HMAC-SHA1. The iteration count is set
            // before GetBytes, because GetBytes reads the current count.
            Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = iterations;
            return pbkdf2.GetBytes(outputBytes);
        }

        #endregion
    }
}
