using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    /// <summary>
    /// AES-CBC (PKCS7) encryption of the save text for the cloud and legacy save formats.
    /// Plain text is UTF-8; cipher text is Base64 (ASCII, as Login.uploadFile sends it).
    /// </summary>
    public static class AES
    {
        // Placeholder key and IV: replace both with the project's own values (32 and 16 bytes).
        const string Key = "PLACEHOLDER_SAVE_KEY_32_BYTES_00";
        const string IV = "PLACEHOLDER_IV16";

        static Aes Create()
        {
            var aes = Aes.Create();
            aes.Key = Encoding.ASCII.GetBytes(Key);
            aes.IV = Encoding.ASCII.GetBytes(IV);
            return aes;
        }

        public static string Encrypt(string text)
        {
            using var aes = Create();
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
        }

        public static string Decrypt(string text)
        {
            using var aes = Create();
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
        }
    }
}
