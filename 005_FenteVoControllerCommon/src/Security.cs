/*
 * Hashes the nonce bytes followed by the ASCII bytes of the credentials with MD5. Returns the
 * 32-character uppercase hex digest as ASCII bytes.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FenteVo.Controller.Common
{
    public static class Security
    {
        public static byte[] GetHashedCredentials(byte[] nonce, string credentials)
        {
            var encoding = Encoding.ASCII;

            // ASCII encoding turns any non-ASCII character into '?' before hashing.
            var nonceCredentials = nonce.Concat(encoding.GetBytes(credentials)).ToArray();

            using (var md5 = MD5.Create())
            {
                var inputString = md5.ComputeHash(nonceCredentials).Select(b => b.ToString("X2"))
                    .Aggregate((working, next) => working + next);

                return encoding.GetBytes(inputString);
            }
        }
    }
}
