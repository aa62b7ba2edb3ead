namespace Torritix.Asimov.Transfer
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    [ExcludeFromCodeCoverage]
    public class EncryptionUtils
    {
        const string Salt = "<SALT>";

        #region SHA1

        /// <summary>
        /// Hash the specified plain.
        /// </summary>
        /// <returns>The hash.</returns>
        /// <param name="plain">Plain.</param>
        public static string Hash(string plain)
        {
            using (var crypt = new SHA1CryptoServiceProvider())
            {
                crypt.ComputeHash(Encoding.ASCII.GetBytes(plain));
                var crypto = crypt.Hash;
                var hash = new StringBuilder();
                for (int i = 0; i < crypto.Length; i++)
                {
                    hash.Append(crypto[i].ToString("x2"));
                }
                return hash.ToString();
            }
        }

        #endregion

        #region MD5

        /// <summary>
        /// Computes the hash value of a file
        /// </summary>
        /// <param name="file">The file to compute the hash for</param>
        /// <returns>A hash value</returns>
        public static byte[] ComputeHash(string file)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 8192))
                    md5.ComputeHash(fs);
                return md5.Hash;
            }
        }

        /// <summary>
        /// Computes the hash of a file and returns the value as a string
        /// </summary>
        /// <param name="file">File to be hashed</param>
        /// <returns>Hash of file as string</returns>
        public static string ComputeHashString(string file)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in ComputeHash(file))
                sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:x2}", b));
            return sb.ToString();
        }

        /// <summary>
        /// Compares to MD5 hashes and checks if they are equal
        /// </summary>
        /// <param name="expected">The expected value</param>
        /// <param name="actual">The actual values</param>
        /// <returns>True if both hashes are equal, ignoring case</returns>
        public static bool CompareHashValues(String expected, String actual)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(expected, actual) == 0;
        }

        public static string MD5(string str)
        {
            var encoder = Encoding.Unicode.GetEncoder();
            var unicodeText = new byte[str.Length * 2];
            encoder.GetBytes(str.ToCharArray(), 0, str.Length, unicodeText, 0, true);
            using (var md5 = new MD5CryptoServiceProvider())
            {
                var result = md5.ComputeHash(unicodeText);
                var strBuilder = new StringBuilder();
                for (var i = 0; i < result.Length; i++)
                {
                    strBuilder.Append(result[i].ToString("X2"));
                }
                return strBuilder.ToString();
            }
        }

        public static string MD5(string str, string salt)
        {
            return MD5(str + salt + MD5(salt));
        }

        public static string MD5WithSalt(string str)
        {
            return MD5(str, Salt);
        }

        public static bool VerifyMD5WithSalt(string input, string hash)
        {
            var str = MD5WithSalt(input);
            var compare = StringComparer.OrdinalIgnoreCase;
            return compare.Compare(str, hash) == 0;
        }
        #endregion


        #region Sha256Hash

        public static String Sha256(String filename)
        {
            using (FileStream file_stream = File.OpenRead(filename))
            {
                using (SHA256Managed Sha256Hash = new SHA256Managed())
                {
                    return BitConverter.ToString(Sha256Hash.ComputeHash(file_stream)).Replace("-", string.Empty);
                }
            }
        }
        #endregion
    }
}
