// Stand-in for the Windows memory protection (crypt32 CryptProtectMemory) behind
// System.Security.Cryptography.ProtectedMemory, whose CrossProcess scope Mono does not support.
// Compiled into FenteVo.PersistentStorageModules.Dto off Windows only, where this type takes the
// place of the framework's for the Password class. As with CrossProcess on Windows, every process
// of the machine shares the key until the next boot: it is derived from the kernel's boot id.
using System.IO;
using System.Text;

namespace System.Security.Cryptography
{
    internal static class ProtectedMemory
    {
        private const int BlockSize = 16;
        private static readonly byte[] Key = CreateKey();

        private static byte[] CreateKey()
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.ASCII.GetBytes(File.ReadAllText("/proc/sys/kernel/random/boot_id").Trim()));
            }
        }

        public static void Protect(byte[] userData, MemoryProtectionScope scope)
        {
            Transform(userData, true);
        }

        public static void Unprotect(byte[] encryptedData, MemoryProtectionScope scope)
        {
            Transform(encryptedData, false);
        }

        private static void Transform(byte[] data, bool encrypt)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            if (data.Length == 0 || data.Length % BlockSize != 0)
            {
                throw new CryptographicException("The data length must be a non-zero multiple of 16.");
            }
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                aes.Key = Key;
                aes.IV = new byte[BlockSize];
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    var result = transform.TransformFinalBlock(data, 0, data.Length);
                    Array.Copy(result, data, data.Length);
                }
            }
        }
    }
}
