/*
 * Extension method that hashes a string's UTF-8 bytes with MD5 and returns the digest as uppercase
 * hex.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LanriZo.Live.Common
{
    public static class MD5Helper
    {
        /// <summary>
        /// One MD5 instance is shared by all calls.
        /// </summary>
        private static MD5 Handler { get; } = new MD5CryptoServiceProvider();

        public static string MD5(this string source)
        {
            byte[] sor = Encoding.UTF8.GetBytes(source);
            byte[] result = Handler.ComputeHash(sor);
            StringBuilder strbul = new StringBuilder(40);
            foreach (var item in result)
            {
                // "X2" gives two uppercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                strbul.Append(item.ToString("X2"));
            }
            return strbul.ToString();
        }
    }
}
